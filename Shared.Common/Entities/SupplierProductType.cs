/*
 * Links a supplier to a product type; each row pairs one supplier with one type.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class SupplierProductType : BaseDbEntity
    {
        public Guid? SupplierId { get; set; }
        public Guid? ProductTypeId { get; set; }

        public Supplier Supplier { get; set; }
        public ProductType ProductType { get; set; }
    }
}
