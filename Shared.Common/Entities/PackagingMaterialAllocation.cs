/*
 * Records a Quantity of a Product, in a UOM and with an optional Lot, that moves from an origin
 * location or handling unit to a destination one under a StockMovementType. Each record belongs to
 * a Document through DocumentId. It is also the base class of DocumentPackagingMaterialAllocation.
 */
using Data.Entities.Enums;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class PackagingMaterialAllocation : BaseDbEntity
    {
        public Guid? DocumentId { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? UOMId { get; set; }
        public Guid? LotId { get; set; }
        public Guid? OriginLocationId { get; set; }
        public Guid? OriginHandlingUnitId { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public Guid? DestinationHandlingUnitId { get; set; }
        public decimal Quantity { get; set; }
        public StockMovementType StockMovementType { get; set; }

        public Product Product { get; set; }
        public UOM UOM { get; set; }
        public Lot Lot { get; set; }
        public Location OriginLocation { get; set; }
        public HandlingUnit OriginHandlingUnit { get; set; }
        public Location DestinationLocation { get; set; }
        public HandlingUnit DestinationHandlingUnit { get; set; }
    }
}
