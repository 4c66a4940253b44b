/*
 * Holds a trade lot's code, production date and producer type code. An EggProducerType value is
 * built from that code again on every read.
 */
using Shared.Common.Enums;
using Shared.Common.Generics;
using Shared.Common.ValueObjects;

namespace Shared.Common.Entities
{
    public class TradeLot : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public DateTime ProductionDate { get; set; }

        public EggProducerTypeCode EggProducerTypeCode { get; set; }

        public EggProducerType EggProducerType => EggProducerType.FromCode(EggProducerTypeCode);
    }
}
