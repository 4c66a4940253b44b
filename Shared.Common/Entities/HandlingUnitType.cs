/*
 * Handling unit type with a code, a name and an active flag.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class HandlingUnitType : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public bool Active { get; set; }

        /// <summary>
        /// Because this is a const, its value is compiled into every caller that uses it.
        /// </summary>
        public const string PalletCode = "pallet";
    }
}
