/*
 * Place identified by a code and a name. It has capability flags for receiving eggs, storing
 * finished products and supplying production components, a virtual flag, and optional address and
 * code fields. Locations form a tree through ParentId and Children, and each one lists its
 * Terminals.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Location : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public bool Active { get; set; }
        public bool CanReceiveEggs { get; set; }
        public bool CanStoreFinishedProducts { get; set; }
        public bool CanSupplyProductionComponents { get; set; }
        public bool IsVirtual { get; set; }
        /// <summary>
        /// These text fields are nullable, unlike Name and Code above, which default to empty.
        /// </summary>
        public string? EggProducerCode { get; set; }
        public string? PackingCentreCode { get; set; }
        public string? Address { get; set; }
        public string? City { get; set; }
        public string? PostalCode { get; set; }
        public string? Gln { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? TypeId { get; set; }
        public Guid? CountryId { get; set; }

        public Location Parent { get; set; }
        public LocationType Type { get; set; }
        public Country Country { get; set; }

        public List<Location> Children { get; set; }
        public List<Terminal> Terminals { get; set; }
    }
}
