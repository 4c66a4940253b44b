/*
 * Two optional flags for customer queries: Active and HasPendingOrders.
 */
namespace Shared.Common.Filters
{
    public class CustomerFilter
    {
        public bool? Active { get; set; }
        public bool? HasPendingOrders { get; set; }
    }
}
