/*
 * Country entity holding only a Name, which is empty by default.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Country : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
    }
}
