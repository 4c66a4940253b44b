/*
 * Links an EggGrader to a Location by their nullable keys.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggGraderLayingHouse : BaseDbEntity
    {
        public Guid? EggGraderId { get; set; }
        public Guid? LocationId { get; set; }
    }
}
