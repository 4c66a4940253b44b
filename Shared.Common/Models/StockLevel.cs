/*
 * Holds a stock quantity for a product, packaging, location, lot and handling unit, with Available
 * and UOMFactor alongside. Name builds a display label from whichever of these parts are set.
 */
using Shared.Common.Entities;
using Shared.Common.Generics;

namespace Shared.Common.Models
{
    public class StockLevel : BaseDbEntity
    {
        public Product Product { get; set; }
        public ProductPackaging ProductPackaging { get; set; }
        public Location Location { get; set; }
        public Lot Lot { get; set; }
        public HandlingUnit HandlingUnit { get; set; }
        public decimal Quantity { get; set; }
        public decimal Available { get; set; }
        public decimal UOMFactor { get; set; }

        public string Name
        {
            get
            {
                List<string> result = [];
                if (Location != null)
                    result.Add(Location.Name);
                if (Lot != null)
                    result.Add(Lot.Code);
                if (HandlingUnit != null)
                    result.Add(HandlingUnit.HandlingUnitIdentifier);

                // Joins only the non-null parts, in location, lot, handling unit order. Location
                // "A1" and lot "L7" with no handling unit give "A1 - L7"; no parts give an empty
                // string.
                return string.Join(" - ", result);
            }
        }
    }
}
