/*
 * Employee with code, name, optional work email, active flag and an optional link to a User.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Employee : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string? WorkEmail { get; set; }
        public bool IsActive { get; set; }
        public Guid? UserId { get; set; }

        public User User { get; set; }
    }
}
