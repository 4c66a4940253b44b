/*
 * Defines a closed set of two producer types, internal and external, each pairing an
 * EggProducerTypeCode with a display name. The private constructor prevents other instances, and
 * FromCode maps a code back to its instance.
 */
using Shared.Common.Enums;

namespace Shared.Common.ValueObjects
{
    public sealed record EggProducerType
    {
        public static readonly EggProducerType Internal = new(EggProducerTypeCode.Internal, "Produtor Interno");
        public static readonly EggProducerType External = new(EggProducerTypeCode.External, "Produtor Externo");

        /// <summary>
        /// Static fields initialise in text order, so Internal and External exist before this list
        /// is built. Sorting by Name puts "Produtor Externo" before "Produtor Interno" in List.
        /// </summary>
        private static readonly List<EggProducerType> _all =
        new List<EggProducerType>
        {
            Internal,
            External
        }
        .OrderBy(x => x.Name)
        .ToList();

        public EggProducerTypeCode Code { get; }
        public string Name { get; }

        private EggProducerType(EggProducerTypeCode code, string name)
        {
            Code = code;
            Name = name;
        }

        public static List<EggProducerType> List() => _all;

        /// <summary>
        /// Throws ArgumentException for a code that matches neither instance, such as an undefined
        /// enum value cast from an int.
        /// </summary>
        public static EggProducerType FromCode(EggProducerTypeCode code) =>
            List().FirstOrDefault(x => x.Code == code)
            ?? throw new ArgumentException($"Invalid code: {code}");
    }
}
