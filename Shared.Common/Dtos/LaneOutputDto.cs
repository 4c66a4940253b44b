/*
 * Describes the packed output of one lane: product, quantity, egg grade and size, lot and trade
 * lot codes, packing and best-before dates, and GTIN.
 */
namespace Shared.Common.Dtos
{
    public class LaneOutputDto
    {
        /// <summary>
        /// These four operator and document codes have no setter and always return an empty string,
        /// whatever the caller assigns elsewhere.
        /// </summary>
        public string GradingOperatorCode { get { return string.Empty; } }
        public string PackingOperatorCode { get { return string.Empty; } }
        public string OperatorCode { get { return string.Empty; } }
        public string ProductionBatchDocumentCode { get { return string.Empty; } }
        /// <summary>
        /// Every required member must be set in the object initializer, or the code does not
        /// compile.
        /// </summary>
        public required int Lane { get; set; }
        public required string PackingCenterCode { get; set; }
        public required string PackingCenterName { get; set; }
        public required string ProductName { get; set; }
        public required decimal Quantity { get; set; }
        public required string EggGrade { get; set; }
        public required string EggSize { get; set; }
        public required string EggSizeDescription { get; set; }
        public required string LotCode { get; set; }
        public required string TradeLotCode { get; set; }
        public required DateTime PackingDate { get; set; }
        public required DateTime BestBeforeDate { get; set; }
        public required string Gtin { get; set; }
    }
}
