/*
 * Assigns a unit of measure to a product, with a factor to the base unit and flags for use in
 * sales and in purchasing.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductUom : BaseDbEntity
    {
        public Guid? ProductId { get; set; }
        public Guid? UOMId { get; set; }
        public decimal ToBaseFactor { get; set; }
        public bool UseInSales { get; set; }
        public bool UseInPurchase { get; set; }

        public Product Product { get; set; }
        public UOM UOM { get; set; }
    }
}
