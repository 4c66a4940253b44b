/*
 * Status lookup for run supplies, carrying only a Code string.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRunSupplyStatus : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}
