/*
 * Holds the data printed on a packaging label and builds its GS1 barcode and QR code texts from
 * the GTIN, best-before date, quantity and trade lot code.
 */
using System;

namespace Shared.Common.Dtos
{
    public class PackagingLabelDto
    {
        public required string ProductName { get; set; }
        public required string PackingCenterCode { get; set; }
        public required string PackingCenterName { get; set; }
        public required string EggGradeCode { get; set; }
        public required string SizesCode { get; set; }
        public required string SizesDescription { get; set; }
        public required DateTime PackingDate { get; set; }
        public required DateTime BestBeforeDate { get; set; }
        public required string LotCode { get; set; }
        public required string TradeLotCode { get; set; }
        public required decimal Quantity { get; set; }
        public required string Gtin { get; set; }
        /// <summary>
        /// Example: GTIN 1234, best before 5 March 2025 and quantity 12.0 give
        /// (01)1234(15)250305(30)12, since the quantity is written with no decimals.
        /// </summary>
        public string Gs1Barcode1 => $"(01){Gtin}(15){BestBeforeDate:yyMMdd}(30){Quantity:0}";
        public string Gs1Barcode2 => "(10)" + TradeLotCode;
        /// <summary>
        /// Puts the same values into a GS1 Digital Link web address.
        /// </summary>
        public string QRCode => $"https://id.gs1.org/01/{Gtin}/10/{TradeLotCode}?15={BestBeforeDate:yyMMdd}&30={Quantity:0}";
    }
}
