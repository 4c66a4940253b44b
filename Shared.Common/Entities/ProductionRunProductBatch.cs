/*
 * Links a production run product to a production batch, recording a quantity and a separate
 * reported quantity.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRunProductBatch : BaseDbEntity
    {
        public Guid? ProductionRunProductId { get; set; }
        public Guid? ProductionBatchId { get; set; }
        public decimal Quantity { get; set; }
        public decimal ReportedQuantity { get; set; }
    }
}
