/*
 * Records an egg producer code that belongs to a supplier, with an active flag.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class SupplierLayingHouse : BaseDbEntity
    {
        public Guid? SupplierId { get; set; }
        public bool Active { get; set; }
        public string EggProducerCode { get; set; } = string.Empty;

        public Supplier Supplier { get; set; }
    }
}
