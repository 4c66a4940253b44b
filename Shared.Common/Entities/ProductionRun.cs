/*
 * Production run on an EggGrader for one date, with packing center, origin and destination
 * locations and a ProductionRunStatus. It owns its batches, planned products and supplies.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRun : BaseDbEntity
    {
        public DateTime Date { get; set; }
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// Unlike the end time on ProductionBatch, this one is not nullable, so it holds
        /// DateTime.MinValue until it is set.
        /// </summary>
        public DateTime EndDateTime { get; set; }
        public Guid? EggGraderId { get; set; }
        public Guid? PackingCenterLocationId { get; set; }
        public Guid? OriginLocationId { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public Guid? ProductionRunStatusId { get; set; }

        public EggGrader EggGrader { get; set; }
        public Location PackingCenterLocation { get; set; }
        public Location OriginLocation { get; set; }
        public Location DestinationLocation { get; set; }
        public ProductionRunStatus ProductionRunStatus { get; set; }

        public List<ProductionBatch> ProductionBatches { get; set; }
        public List<ProductionRunProduct> ProductionRunProducts { get; set; }
        public List<ProductionRunSupply> ProductionRunSupplies { get; set; }
    }
}
