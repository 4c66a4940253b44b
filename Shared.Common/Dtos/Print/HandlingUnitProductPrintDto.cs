/*
 * Describes one product inside a handling unit: its product, packaging, unit, lot, quantity and
 * contained quantity, read by the unit's barcode texts.
 */
namespace Shared.Common.Dtos.Print
{
    public class HandlingUnitProductPrintDto
    {
        public required ProductPrintDto Product { get; set; }
        public required ProductPackagingPrintDto ProductPackaging { get; set; }
        public required UomPrintDto Uom { get; set; }
        public required LotPrintDto Lot { get; set; }
        public required decimal Quantity { get; set; }
        public required decimal ContainedQuantity { get; set; }
    }
}
