/*
 * Egg size with a Name and a string Code, both empty by default.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggSize : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
    }
}
