/*
 * Holds one product to replenish for production, with its quantity, stock and required flag, plus
 * lines that each point back to it and may carry a stock level.
 */
using System;
using System.Collections.Generic;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class ProductionReplenishmentModel
    {
        public required Product Product { get; set; }
        public required decimal Quantity { get; set; }
        public required decimal Stock { get; set; }
        public required bool IsRequired { get; set; }
        /// <summary>
        /// Falls back to an empty string when Product is null.
        /// </summary>
        public string Name => Product?.Name ?? string.Empty;

        public List<ProductionReplenishmentLineModel> Lines = new List<ProductionReplenishmentLineModel>();

        public HashSet<Guid> ProductionRunProductIds = [];
    }

    public class ProductionReplenishmentLineModel  
    {
        public required ProductionReplenishmentModel Parent { get; set; }
        public StockLevel? StockLevel { get; set; }    
        /// <summary>
        /// When StockLevel is null, the line shows a fixed placeholder name and reports a quantity
        /// of zero.
        /// </summary>
        public string Name => StockLevel?.Name ?? "Sem stock Disponível";
        public decimal Quantity => StockLevel?.Quantity ?? decimal.Zero;
    }
}
