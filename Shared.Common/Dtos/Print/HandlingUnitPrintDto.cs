/*
 * Describes a handling unit for printing and builds its GS1 barcode texts from the first product
 * it holds.
 */
namespace Shared.Common.Dtos.Print
{
    public class HandlingUnitPrintDto
    {
        public required string SeriesCode { get; set; }
        public required string HandlingUnitIdentifier { get; set; }
        /// <summary>
        /// Only the first product counts; a null or empty list gives null.
        /// </summary>
        public HandlingUnitProductPrintDto? HandlingUnitProduct => this.HandlingUnitProducts?.FirstOrDefault();
        public required List<HandlingUnitProductPrintDto> HandlingUnitProducts { get; set; }
        /// <summary>
        /// With no product, the values after each prefix come out empty, so only the prefixes
        /// remain.
        /// </summary>
        public string Gs1Barcode1 => $"(02){HandlingUnitProduct?.ProductPackaging?.Gtin}(37){HandlingUnitProduct?.Quantity:0}(15){HandlingUnitProduct?.Lot.BestBeforeDate:yyMMdd}";
        public string Gs1Barcode2 => $"(10)" + HandlingUnitProduct?.Lot.TradeLotCode;
        /// <summary>
        /// Prefixes the unit identifier with 00.
        /// </summary>
        public string Gs1Barcode3 => $"(00)" + HandlingUnitIdentifier;
        public required DocumentHeaderPrintDto OriginDocument { get; set; }
    }
}
