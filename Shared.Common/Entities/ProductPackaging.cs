/*
 * Packaging form of a Product holding a Quantity in a UOM. It has its own name, GTIN and alternate
 * reference, and a list of ProductPackagingLine entries.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductPackaging : BaseDbEntity
    {
        public Guid? ProductId { get; set; }
        public Guid? UOMId { get; set; }
        public string Name { get; set; } = string.Empty;
        public decimal Quantity { get; set; }
        public string GTIN { get; set; } = string.Empty;
        public string AltReference { get; set; } = string.Empty;

        public Product Product { get; set; }
        public UOM UOM { get; set; }

        public List<ProductPackagingLine> ProductPackagingLines { get; set; }
    }
}
