/*
 * Defines the fixed set of carrier types, internal and external. Each pairs a code with a display
 * name, and they can be listed or looked up by code.
 */
using Shared.Common.Enums;

namespace Shared.Common.ValueObjects
{
    public sealed record CarrierType
    {
        public static readonly CarrierType Internal = new(CarrierTypeCode.Internal, "Transportadora Interna");
        public static readonly CarrierType External = new(CarrierTypeCode.External, "Transportadora Externa");

        /// <summary>
        /// Sorted by display name once, at type initialisation. Internal and External must be
        /// declared above this field, because static fields initialise in textual order.
        /// </summary>
        private static readonly List<CarrierType> _all =
        new List<CarrierType>
        {
            Internal,
            External
        }
        .OrderBy(x => x.Name)
        .ToList();

        public CarrierTypeCode Code { get; }
        public string Name { get; }

        private CarrierType(CarrierTypeCode code, string name)
        {
            Code = code;
            Name = name;
        }

        public static List<CarrierType> List() => _all;

        /// <summary>
        /// An unknown code throws ArgumentException instead of returning null.
        /// </summary>
        public static CarrierType FromCode(CarrierTypeCode code) =>
            List().FirstOrDefault(x => x.Code == code)
            ?? throw new ArgumentException($"Invalid code: {code}");
    }
}
