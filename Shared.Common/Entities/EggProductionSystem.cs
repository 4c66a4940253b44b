/*
 * Egg production system with an integer Code and a Name.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggProductionSystem : BaseDbEntity
    {
        public int Code { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
