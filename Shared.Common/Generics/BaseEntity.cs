/*
 * Empty abstract root type; BaseDbEntity derives from it and adds the common fields.
 */
namespace Shared.Common.Generics
{
    public abstract class BaseEntity
    {
    }
}
