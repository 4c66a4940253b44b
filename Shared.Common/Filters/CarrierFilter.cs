/*
 * Declares no properties, so an instance holds no carrier criteria.
 */
namespace Shared.Common.Filters
{
    public class CarrierFilter
    {
    }
}
