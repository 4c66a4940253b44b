/*
 * Stock row that holds product, packaging, location, lot, handling unit, batch and status, with
 * quantities in both a unit and a base unit, plus a readable label built from location, lot and
 * handling unit.
 */
using Data.Entities.Enums;
using Shared.Common.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Common.ValueObjects
{
    public class RawStockLevelOld
    {
        public required Product Product { get; set; } 
        public required ProductPackaging ProductPackaging { get; set; }
        public required Location Location { get; set; }
        public required HandlingUnit HandlingUnit { get; set; }
        public required Lot Lot { get; set; }
        public required ProductionBatch ProductionBatch { get; set; }
        public required UOM UOM { get; set; }
        public required StockStatus Status { get; set; }
        public decimal Quantity { get; set; }
        public decimal UOMFactor { get; set; }
        public required UOM BaseUOM { get; set; }
        public decimal BaseQuantity { get; set; }


        public string Name
        {
            get
            {
                List<string> result = new() 
                {
                   Location.Name,                    
                };
                // Location always comes first; the lot code and the handling-unit identifier
                // follow only when present. Example: location "A1" with lot "L5" and no handling
                // unit gives "A1 - L5".
                if(Lot != null)
                result.Add(Lot.Code);
                if(HandlingUnit != null)
                result.Add(HandlingUnit.HandlingUnitIdentifier);

                return string.Join(" - ", result);

            }
        }
    }
}
