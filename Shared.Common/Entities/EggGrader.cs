/*
 * Egg grader described by its track and lane counts and an accumulator flag. It sits at a packing
 * center Location and is paired with a separate virtual Location. It owns lists of lane groups,
 * laying house links and equipment.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class EggGrader : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public int NumTracks { get; set; }
        public int NumLanes { get; set; }
        public bool HasAccumulator { get; set; }
        public Guid? PackingCenterLocationId { get; set; }
        public Guid? VirtualLocationId { get; set; }

        public Location PackingCenterLocation { get; set; }
        public Location VirtualLocation { get; set; }

        public List<LaneGroup> LaneGroups { get; set; }
        public List<EggGraderLayingHouse> LayingHouses { get; set; }
        public List<EggGraderEquipment> EggGraderEquipments { get; set; }
    }
}
