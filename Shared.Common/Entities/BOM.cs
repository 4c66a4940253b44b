/*
 * BOM tied to one Product by ProductId, holding a FreshEggQuantity and a list of BOMLine rows.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class BOM : BaseDbEntity
    {
        public Guid? ProductId { get; set; }
        public int FreshEggQuantity { get; set; }

        public Product Product { get; set; }

        public List<BOMLine> Lines { get; set; }
    }
}
