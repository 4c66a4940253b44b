/*
 * Handling unit with a string identifier, a counter and a date. Series and location codes are
 * stored as text beside optional type, series and PackSpec keys.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class HandlingUnit : BaseDbEntity
    {
        public string HandlingUnitIdentifier { get; set; } = string.Empty;
        public int Counter { get; set; }
        public DateTime Date { get; set; }
        public string SeriesCode { get; set; } = string.Empty;
        public string LocationCode { get; set; } = string.Empty;
        public Guid? HandlingUnitTypeId { get; set; }
        public Guid? SeriesId { get; set; }
        public Guid? PackSpecId { get; set; }

        public PackSpec PackSpec { get; set; }
    }
}
