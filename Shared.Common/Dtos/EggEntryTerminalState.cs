/*
 * Carries a list of selected stock levels, set to an empty list so it is not null on creation.
 */
using Shared.Common.Models;
using Shared.Common.Entities;

namespace Shared.Common.Dtos
{
    public class EggEntryTerminalState
    {
        public List<StockLevel> SelectedStockLevels { get; set; } = new List<StockLevel>();
    }
}
