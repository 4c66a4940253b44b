/*
 * Declares no properties, so it holds no production batch criteria.
 */
namespace Shared.Common.Filters
{
    public class ProductionBatchFilter
    {
    }
}
