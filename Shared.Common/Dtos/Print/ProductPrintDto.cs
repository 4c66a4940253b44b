/*
 * Carries the product reference, barcode and name shown on printed documents.
 */
namespace Shared.Common.Dtos.Print
{
    public class ProductPrintDto
    {
        public required string Reference { get; set; }
        public required string Barcode { get; set; }
        public required string Name { get; set; }
    }
}
