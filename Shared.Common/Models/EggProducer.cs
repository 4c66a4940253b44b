/*
 * Describes an egg producer whose display name comes from its location when it is internal and
 * from its supplier otherwise, falling back to an empty string when that reference or its name is
 * null.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.ValueObjects;

namespace Shared.Common.Models
{
    public class EggProducer()
    {
        public required string Code { get; init; }
        public string SupplierName => EggProducerTypeCode == EggProducerTypeCode.Internal
            ? Location?.Name ?? string.Empty
            : Supplier?.Name ?? string.Empty;
        /// <summary>
        /// Example: supplier name "A" with code "7" gives "A, 7"; an empty name gives ", 7".
        /// </summary>
        public string Description => SupplierName + ", " + Code;
        public required EggProducerTypeCode EggProducerTypeCode { get; init; }
        public required EggProductionSystem EggProductionSystem { get; init; }
        public required Location? Location { get; init; }
        public required Supplier? Supplier { get; init; }

        public EggProducerType EggProducerType => EggProducerType.FromCode(EggProducerTypeCode);
    }
}
