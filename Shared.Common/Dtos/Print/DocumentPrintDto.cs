/*
 * Extends the printed header with the document's lines and its handling units.
 */
namespace Shared.Common.Dtos.Print
{
    public class DocumentPrintDto : DocumentHeaderPrintDto
    {
        public required List<DocumentLinePrintDto> DocumentLines { get; set; }
        public required List<HandlingUnitPrintDto> HandlingUnits { get; set; }
    }
}
