/*
 * Holds a quantity of a product in a given lot, handling unit, unit of measure and stock status,
 * as plain settable properties with no behaviour.
 */
using Data.Entities.Enums;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class RawStockLevel
    {
        public Product Product { get; set; }
        public Lot Lot { get; set; }
        public HandlingUnit HandlingUnit { get; set; }
        public UOM UOM { get; set; }
        public StockStatus Status { get; set; }
        public decimal Quantity { get; set; }
    }
}
