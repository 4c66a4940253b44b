/*
 * Links a product to a supplier and stores the supplier's own reference and GTIN for that product;
 * both keys are optional.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductSupplier : BaseDbEntity
    {
        public Guid? ProductId { get; set; }
        public Guid? SupplierId { get; set; }

        public Product Product { get; set; }
        public Supplier Supplier { get; set; }
        public string SupplierReference { get; set; } = string.Empty;
        public string GTIN { get; set; } = string.Empty;
    }
}
