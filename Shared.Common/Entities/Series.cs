/*
 * Document series lookup that carries only a Code string.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Series : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}
