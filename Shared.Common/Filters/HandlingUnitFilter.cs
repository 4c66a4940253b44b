/*
 * Declares no properties, so an instance holds no handling unit criteria.
 */
namespace Shared.Common.Filters
{
    public class HandlingUnitFilter
    {
    }
}
