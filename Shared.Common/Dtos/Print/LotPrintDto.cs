/*
 * Holds lot codes and the lay and best-before dates, which are required but may be null.
 */
namespace Shared.Common.Dtos.Print
{
    public class LotPrintDto
    {
        public required string Code { get; set; }
        public required string EggProducerCode { get; set; }
        public required string TradeLotCode { get; set; }
        public required DateTime? LayDate { get; set; }
        public required DateTime? BestBeforeDate { get; set; }
    }
}
