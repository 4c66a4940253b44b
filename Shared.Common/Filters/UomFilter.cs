/*
 * An empty class with no members, so it holds no unit criteria.
 */
namespace Shared.Common.Filters
{
    public class UomFilter
    {
    }
}
