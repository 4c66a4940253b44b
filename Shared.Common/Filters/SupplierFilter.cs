/*
 * Supplier criteria: an active flag, product types, and nullable flags for egg supply, laying
 * houses and pending orders.
 */
namespace Shared.Common.Filters
{
    public class SupplierFilter
    {
        public bool? Active { get; set; }
        public List<Guid>? ProductTypeIds { get; set; }
        public bool? SuppliesEggs { get; set; }
        public bool? HasLayingHouses { get; set; }
        public bool? HasPendingOrders { get; set; }
    }
}
