/*
 * Lookup entity that holds only a Code string beyond its base fields.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRunStatus : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}
