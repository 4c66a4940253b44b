/*
 * Material in a PackSpecLevel: a Product with its UOM, plus an optional separator that is also a
 * Product.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class PackSpecMaterial : BaseDbEntity
    {
        public Guid? PackSpecLevelId { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? UOMId { get; set; }
        public Guid? SeparatorProductId { get; set; }

        public Product Product { get; set; }
        public UOM UOM { get; set; }
        public Product SeparatorProduct { get; set; }
    }
}
