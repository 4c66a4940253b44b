/*
 * One row of a BOM, linked by BOMId, naming a Product and its decimal ProductQuantity.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class BOMLine : BaseDbEntity
    {
        public Guid? BOMId { get; set; }
        public Guid? ProductId { get; set; }
        public decimal ProductQuantity { get; set; }

        public Product Product { get; set; }
    }
}
