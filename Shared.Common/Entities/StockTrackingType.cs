/*
 * Lookup entity for stock tracking types, holding only a Code.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class StockTrackingType : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}
