/*
 * Packaging type entity that adds no members of its own to BaseDbEntity.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductPackagingType : BaseDbEntity
    {
    }
}
