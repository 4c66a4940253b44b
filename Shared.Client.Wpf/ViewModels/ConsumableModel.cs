/*
 * Pairs equipment, product and zone with a quantity and stock, and derives a fill percentage from
 * them.
 */
using Shared.Common.Entities;

namespace Shared.Client.Wpf.ViewModels;

public class ConsumableModel
{
    public required EggGraderEquipment EggGraderEquipment { get; set; }

    public required Product Product { get; set; }

    public required int Zone { get; set; }

    public required decimal Quantity { get; set; }

    public required decimal Stock { get; set; }

    /// <summary>
    /// Stock 25 of Quantity 200 gives 12.5; a Quantity of zero or below yields 0, which avoids
    /// division by zero.
    /// </summary>
    public decimal LevelPercent
        => Quantity > decimal.Zero ? Stock / Quantity * 100 : decimal.Zero;
}
