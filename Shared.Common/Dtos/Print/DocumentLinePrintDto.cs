/*
 * Describes one document line for printing: description, product, packaging, unit of measure,
 * quantity and the handling units tied to that line.
 */
namespace Shared.Common.Dtos.Print
{
    public class DocumentLinePrintDto
    {
        public required string Description { get; set; }
        public required ProductPrintDto Product { get; set; }
        public required ProductPackagingPrintDto ProductPackaging { get; set; }
        public required UomPrintDto Uom { get; set; }
        public required decimal Quantity { get; set; }
        public required List<HandlingUnitPrintDto> HandlingUnits { get; set; }
    }
}
