/*
 * Lot type entity holding only a Code, which is empty by default.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class LotType : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}
