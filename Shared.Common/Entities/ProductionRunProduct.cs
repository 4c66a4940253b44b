/*
 * Product line planned on a ProductionRun with planned, reported and plain quantities and lane and
 * zone text. It may be tied to a production order Document, a BOM, a current and a next
 * ProductPackaging, and a ProductionState, and it owns ProductionRunProductBatch rows.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRunProduct : BaseDbEntity
    {
        public Guid? ProductionRunId { get; set; }
        public int MobaId { get; set; }
        public DateTime? StartDate { get; set; }
        public Guid? ProductionOrderDocumentId { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? BOMId { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public Guid? NextProductPackagingId { get; set; }
        public decimal PlannedQuantity { get; set; }
        public decimal ReportedQuantity { get; set; }
        public decimal Quantity { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public string LanesStr { get; set; } = string.Empty;
        public string ZonesStr { get; set; } = string.Empty;
        public Guid? ProductionStateId { get; set; }

        public Document ProductionOrderDocument { get; set; }
        public Product Product { get; set; }
        public BOM BOM { get; set; }
        public ProductPackaging ProductPackaging { get; set; }
        public ProductPackaging NextProductPackaging { get; set; }
        public ProductionState ProductionState { get; set; }

        public List<ProductionRunProductBatch> ProductionRunProductBatches { get; set; }

        /// <summary>
        /// Ranks the row by ProductionState.Code: inProgress gives 5, paused 4, ready 3, pending 2
        /// and draft 1. A null ProductionState makes the null-conditional yield null, which the
        /// discard arm maps to 0, and any other code, including "InProgress" since matching is
        /// case-sensitive, also gives 0.
        /// </summary>
        public int StateSortOrder => ProductionState?.Code switch
        {
            "inProgress" => 5,
            "paused" => 4,
            "ready" => 3,
            "pending" => 2,
            "draft" => 1,
            _ => 0
        };
    }
}
