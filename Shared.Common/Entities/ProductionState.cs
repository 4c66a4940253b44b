/*
 * Lookup entity with one Code string beyond the base fields.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionState : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}
