/*
 * Groups units of measure under a named category.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class UOMCategory : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;

        public List<UOM> UOMs { get; set; }
    }
}
