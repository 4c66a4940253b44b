/*
 * Adds a nullable Guid Id and CreatedAt and UpdatedAt timestamps to every entity that derives from
 * it.
 */
namespace Shared.Common.Generics
{
    public abstract class BaseDbEntity : BaseEntity
    {
        public Guid? Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
