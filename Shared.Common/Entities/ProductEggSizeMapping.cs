/*
 * Links a Product key to an EggSize, with a navigation property to the size only.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductEggSizeMapping : BaseDbEntity
    {
        public Guid? ProductId { get; set; }
        public Guid? EggSizeId { get; set; }

        public EggSize EggSize { get; set; }
    }
}
