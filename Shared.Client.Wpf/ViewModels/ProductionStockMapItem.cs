/*
 * Holds one row of stock data: producer type, supplier, location, product, lot, quantity, lay date
 * and unit. It has no behaviour of its own.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;

namespace Shared.Client.Wpf.ViewModels;

public class ProductionStockMapItem
{
    public EggProducerTypeCode EggProducerTypeCode { get; set; }
    public Supplier? Supplier { get; set; }
    public Location? Location { get; set; }
    public Product Product { get; set; }
    public Lot Lot { get; set; }
    public decimal Quantity { get; set; }
    public DateTime? LayDate { get; set; }
    public UOM UOM { get; set; }
}
