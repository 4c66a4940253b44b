/*
 * One allocation row under a DocumentLine, linked by DocumentLineId. It records a Quantity for a
 * product, packaging and UOM of its own, and can also name a lot, a production batch and an egg
 * size.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class DocumentLineAllocation : BaseDbEntity
    {
        public Guid? DocumentLineId { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public Guid? UOMId { get; set; }
        public Guid? LotId { get; set; }
        public Guid? ProductionBatchId { get; set; }
        public Guid? EggSizeId { get; set; }
        /// <summary>
        /// Origin and destination are each given twice, once as a Location and once as a
        /// HandlingUnit, and all four are independent optional keys.
        /// </summary>
        public Guid? OriginLocationId { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public Guid? OriginHandlingUnitId { get; set; }
        public Guid? DestinationHandlingUnitId { get; set; }
        public decimal Quantity { get; set; }

        public Product Product { get; set; }
        public ProductPackaging ProductPackaging { get; set; }
        public UOM UOM { get; set; }
        public Lot Lot { get; set; }
        public ProductionBatch ProductionBatch { get; set; }
        public EggSize EggSize { get; set; }
        public Location OriginLocation { get; set; }
        public Location DestinationLocation { get; set; }
        public HandlingUnit OriginHandlingUnit { get; set; }
        public HandlingUnit DestinationHandlingUnit { get; set; }
    }
}
