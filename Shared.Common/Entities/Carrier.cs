/*
 * Carrier master record with code, name and VAT number, each defaulting to an empty string.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Carrier : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string VatNumber { get; set; } = string.Empty;
    }
}
