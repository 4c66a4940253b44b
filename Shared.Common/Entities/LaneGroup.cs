/*
 * Groups the track and lane numbers of one zone of an EggGrader; both lists start out empty.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class LaneGroup : BaseDbEntity
    {
        public Guid? EggGraderId { get; set; }
        public int Zone { get; set; }
        public List<int> Tracks { get; set; } = [];
        public List<int> Lanes { get; set; } = [];
    }
}
