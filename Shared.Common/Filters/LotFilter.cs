/*
 * Declares no properties, so an instance holds no lot criteria.
 */
namespace Shared.Common.Filters
{
    public class LotFilter
    {
    }
}
