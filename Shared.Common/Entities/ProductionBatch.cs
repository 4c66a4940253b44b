/*
 * Batch within a ProductionRun with batch and trade lot codes, a long LotSequenceNumber, a
 * production date, a start time and an optional end time. It also holds the egg producer code and
 * lay and best-before dates. Three flags record whether finished goods and byproducts are
 * confirmed and whether the batch is awaiting confirmation. The batch is tied to a packing center
 * Location and an EggProductionSystem.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionBatch : BaseDbEntity
    {
        public Guid? ProductionRunId { get; set; }
        public string BatchCode { get; set; } = string.Empty;
        public string TradeLotCode { get; set; } = string.Empty;
        public long LotSequenceNumber { get; set; }
        public DateTime ProductionDate { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string EggProducerCode { get; set; } = string.Empty;
        public DateTime? LayDate { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public bool FinishedGoodsConfirmed { get; set; }
        public bool ByproductsConfirmed { get; set; }
        public bool IsAwaitingConfirmation { get; set; }
        public Guid? PackingCenterLocationId { get; set; }
        public Guid? EggProductionSystemId { get; set; }

        public Location PackingCenterLocation { get; set; }
        public EggProductionSystem EggProductionSystem { get; set; }
    }
}
