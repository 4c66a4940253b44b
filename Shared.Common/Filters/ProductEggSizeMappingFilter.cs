/*
 * An empty class with no properties, so it carries no criteria.
 */
namespace Shared.Common.Filters
{
    public class ProductEggSizeMappingFilter
    {
    }
}
