/*
 * Links a production run supply to a production batch, with a confirmation flag and dirty and
 * cracked quantities.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRunSupplyBatch : BaseDbEntity
    {
        public Guid? ProductionRunSupplyId { get; set; }
        public Guid? ProductionBatchId { get; set; }
        public bool IsConfirmed { get; set; }
        public decimal DirtyQuantity { get; set; }
        public decimal CrackedQuantity { get; set; }
    }
}
