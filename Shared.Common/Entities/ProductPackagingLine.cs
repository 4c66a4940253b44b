/*
 * Line of a ProductPackaging naming a Product and its decimal Quantity.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductPackagingLine : BaseDbEntity
    {
        public Guid? ProductPackagingId { get; set; }
        public Guid? ProductId { get; set; }
        public decimal Quantity { get; set; }

        public Product Product { get; set; }
    }
}
