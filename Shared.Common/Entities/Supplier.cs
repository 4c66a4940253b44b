/*
 * Supplier master data: code, name and VAT number, each an empty string by default, plus lists of
 * product types and laying houses.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Supplier : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string VatNumber { get; set; } = string.Empty;

        public List<SupplierProductType> SupplierProductTypes { get; set; }
        public List<SupplierLayingHouse> SupplierLayingHouses { get; set; }
    }
}
