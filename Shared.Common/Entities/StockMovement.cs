/*
 * Records a stock movement at a required location, with an optional counterpart location and a
 * direction; both locations also appear as navigation properties.
 */
using Data.Entities.Enums;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class StockMovement : BaseDbEntity
    {
        public Guid LocationId { get; set; }
        public Guid? CounterpartLocationId { get; set; }
        public StockMovementDirection Direction { get; set; }

        public Location Location { get; set; }
        public Location CounterpartLocation { get; set; }
    }
}
