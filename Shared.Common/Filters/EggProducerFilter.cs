/*
 * Optional egg producer criteria: a producer type code, a production system and a set of location
 * ids.
 */
using Shared.Common.Enums;

namespace Shared.Common.Filters
{
    public class EggProducerFilter
    {
        public EggProducerTypeCode? EggProducerTypeCode { get; set; }
        public Guid? EggProductionSystemId { get; set; }
        public List<Guid>? LocationIds { get; set; }
    }
}
