/*
 * Defines the terminal type entity and the fixed codes and Guids of four known types: fixed, egg
 * house, handheld and print server.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class TerminalType : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;

        /// <summary>
        /// Each code pairs by name with the Guid below, so a type can be matched by either value.
        /// </summary>
        public const string FixedCode = "fixed";
        public const string EggHouseCode = "eggHouse";
        public const string HandheldCode = "handheld";
        public const string PrintServerCode = "printServer";

        public static readonly Guid FixedId = new Guid("310D05B5-0217-45F5-BE41-1AD235537EA1");
        public static readonly Guid EggHouseId = new Guid("56BAD1CD-1B3E-4741-9600-1C18CA391656");
        public static readonly Guid HandheldId = new Guid("8156F882-E953-43E5-9F34-0F960B3F32C8");
        public static readonly Guid PrintServerId = new Guid("9AA0F7BE-B667-4340-A392-D1CA54C9A2F7");
    }
}
