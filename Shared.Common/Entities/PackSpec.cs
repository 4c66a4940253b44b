/*
 * Named spec for one HandlingUnitType, built from a list of PackSpecLevel entries.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class PackSpec : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public Guid? HandlingUnitTypeId { get; set; }

        public HandlingUnitType HandlingUnitType { get; set; }

        public List<PackSpecLevel> PackSpecLevels { get; set; }
    }
}
