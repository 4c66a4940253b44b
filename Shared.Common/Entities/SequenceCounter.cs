/*
 * Stores one numbering counter, identified by a scope key string and its hash. It holds the next
 * number to hand out and a concurrency version. Nullable fields hold the parts that make up the
 * scope.
 */
using Shared.Common.Enums;
using Shared.Common.Generics;
using Shared.Common.Interfaces;

namespace Shared.Common.Entities
{
    public class SequenceCounter : BaseDbEntity, IHasConcurrencyVersion
    {
        public string ScopeKey { get; set; } = string.Empty;
        public byte[] ScopeKeyHash { get; set; } = Array.Empty<byte>();
        public int ConcurrencyVersion { get; set; }

        /// <summary>
        /// The fields below are the parts of a scope, such as production date, packing centre,
        /// series, destination and date.
        /// </summary>
        public SequenceScopeTypeCode SequenceScopeTypeCode { get; set; }
        public DateTime? ProductionDate { get; set; }
        public Guid? PackingCenterLocationId { get; set; }
        public Guid? SeriesId { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public DateTime? Date { get; set; }

        /// <summary>
        /// GS1 company prefix and extension digit, both optional.
        /// </summary>
        public string? Gs1CompanyPrefix { get; set; }
        public int? ExtensionDigit { get; set; }
        public long NextNumber { get; set; }

        public Series Series { get; set; }
        public Location PackingCenterLocation { get; set; }
        public Location DestinationLocation { get; set; }
    }
}
