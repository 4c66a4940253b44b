/*
 * User account record holding username, name, email, password and PIN code strings, each empty by
 * default, plus an Active flag.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class User : BaseDbEntity
    {
        public string Username { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string PinCode { get; set; } = string.Empty;
        public bool Active { get; set; }
    }
}
