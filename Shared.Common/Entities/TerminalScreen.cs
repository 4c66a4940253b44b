/*
 * Defines the terminal screen entity with a name, a code and an active flag. It also holds the
 * codes and Guids of the twelve known screens. Lists group the production screens into the main
 * screen and its satellites.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class TerminalScreen : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public bool IsActive { get; set; }

        /// <summary>
        /// Each code pairs by name with the Guid below. Default string equality is case-sensitive,
        /// so the lower camel case spelling must match exactly.
        /// </summary>
        public const string EggEntryCode = "eggEntry";
        public const string EggsReceiptCode = "eggsReceipt";
        public const string EggTransportCode = "eggTransport";
        public const string InternalMovementCode = "internalMovement";
        public const string PackingMaterialTransportCode = "packingMaterialTransport";
        public const string ProductionCode = "production";
        public const string ProductionByproductsCode = "productionByproducts";
        public const string ProductionConfirmationCode = "productionConfirmation";
        public const string ProductionReplenishmentsCode = "productionReplenishments";
        public const string ShippingCode = "shipping";
        public const string SupplierReceiptCode = "supplierReceipt";
        public const string TransportReceiptCode = "transportReceipt";

        /// <summary>
        /// Mixed letter case in these Guid strings makes no difference to the parsed value.
        /// </summary>
        public static readonly Guid EggEntryId = new Guid("60FDC67F-8EA9-417C-B0AD-1869F18E2247");
        public static readonly Guid EggsReceiptId = new Guid("2921E236-DF13-4E63-8616-FA0445A7EC7E");
        public static readonly Guid EggTransportId = new Guid("8D83AAC4-8D31-4746-B698-82B6DD770813");
        public static readonly Guid InternalMovementId = new Guid("C05E3783-2B82-4B9E-979E-3783739D5AE5");
        public static readonly Guid PackingMaterialTransportId = new Guid("56C11C77-BB1D-4123-B881-CB1E1F2FB8BF");
        public static readonly Guid ProductionId = new Guid("50E3DFEA-B4C4-4480-A2FF-922A7CB7081D");
        public static readonly Guid ProductionByproductsId = new Guid("AAAEE241-3937-42FB-859C-6A76D7E5E3C1");
        public static readonly Guid ProductionConfirmationId = new Guid("FE306012-55E3-4AA2-85D6-9A72201883DC");
        public static readonly Guid ProductionReplenishmentsId = new Guid("C09C06A9-63AA-4B09-A5FE-AB82C2D54ABE");
        public static readonly Guid ShippingId = new Guid("3D978B09-8712-4455-A60F-33B68A96F170");
        public static readonly Guid SupplierReceiptId = new Guid("17D7343B-9D23-4E6E-B00E-E05EAA99549C");
        public static readonly Guid TransportReceiptId = new Guid("0B18C620-E3F0-4E1A-B309-42EF9F3D77A1");

        /// <summary>
        /// The main group is production alone; the satellite group is byproducts, confirmation and
        /// replenishments.
        /// </summary>
        public static readonly List<string> ProductionMainCodes = new List<string>() { ProductionCode };
        public static readonly List<string> ProductionSatelliteCodes = new List<string>() { ProductionByproductsCode, ProductionConfirmationCode, ProductionReplenishmentsCode };
        /// <summary>
        /// Spreads both lists in order, giving production, productionByproducts,
        /// productionConfirmation, productionReplenishments. Static fields initialise in the order
        /// they appear, so this line must stay below the two lists it reads, or it would spread
        /// null and throw.
        /// </summary>
        public static readonly List<string> ProductionCodes = [.. ProductionMainCodes, .. ProductionSatelliteCodes];
    }
}
