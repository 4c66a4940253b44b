using Shared.Common.Models;

namespace Shared.Common.Dtos
{
    public class EggEntryTerminalState
    {
        public List<StockLevel> SelectedStockLevels { get; set; } = new List<StockLevel>();
    }
}
