/*
 * Assigns a PackSpec to a Product, with a TotalQuantity expressed in its own TotalQuantityUOM.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class PackSpecProduct : BaseDbEntity
    {
        public Guid? ProductId { get; set; }
        public Guid? PackSpecId { get; set; }
        public Guid? TotalQuantityUOMId { get; set; }
        public decimal TotalQuantity { get; set; }

        public PackSpec PackSpec { get; set; }
        public UOM TotalQuantityUOM { get; set; }
    }
}
