/*
 * Inventory criteria: location, building, excluded locations, handling unit, product, product
 * types, minimum laying date and egg producer code; every property is nullable, so each can be
 * left unset.
 */
namespace Shared.Common.Filters
{
    public class InventoryFilter
    {
        public Guid? LocationId { get; set; }
        public Guid? BuildingId { get; set; }
        public List<Guid>? ExcludedLocationIds { get; set; }
        public Guid? HandlingUnitId { get; set; }
        public Guid? ProductId { get; set; }
        public List<Guid>? ProductTypeIds { get; set; }
        public DateTime? MinLayingDate { get; set; }
        public string? EggProducerCode { get; set; }
    }
}
