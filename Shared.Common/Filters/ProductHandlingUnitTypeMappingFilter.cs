/*
 * An empty class; an instance holds no mapping criteria at all.
 */
namespace Shared.Common.Filters
{
    public class ProductHandlingUnitTypeMappingFilter
    {
    }
}
