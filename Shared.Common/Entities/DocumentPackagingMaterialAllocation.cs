/*
 * Subclass of PackagingMaterialAllocation that adds no members of its own.
 */
namespace Shared.Common.Entities
{
    public class DocumentPackagingMaterialAllocation : PackagingMaterialAllocation
    {
    }
}
