/*
 * Defines the product type entity, with its optional lot type and a component flag. It also holds
 * fixed codes and Guids for six built-in types: raw, graded and packaged egg, packing material,
 * byproduct and consumable.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductType : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public Guid? LotTypeId { get; set; }
        public bool IsComponent { get; set; } = false;
        public LotType LotType { get; set; }

        /// <summary>
        /// Each code constant pairs with the Guid constant of the same name below, so a built-in
        /// type can be found by either value.
        /// </summary>
        public const string RawEggCode = "rawegg";
        public const string GradedEggCode = "gradedegg";
        public const string PackagedEggCode = "packagedegg";
        public const string PackingMaterialCode = "packingmaterial";
        public const string ByproductCode = "byproduct";
        public const string ConsumableCode = "consumable";

        /// <summary>
        /// The mixed letter case in these Guid strings does not matter, because Guid parsing
        /// ignores case.
        /// </summary>
        public static readonly Guid RawEggId = new Guid("8af6e5e7-4258-42f0-9c67-4482518079d1");
        public static readonly Guid GradedEggId = new Guid("0180263B-94CA-44C7-85F1-AF1890782E62");
        public static readonly Guid PackagedEggId = new Guid("2e18a284-7d78-412f-b5a1-35433b4101a3");
        public static readonly Guid PackingMaterialId = new Guid("3f2bc49f-006e-4e8e-a2f7-a600417f2c07");
        public static readonly Guid ByproductId = new Guid("c61fd464-a81e-41a7-acf5-726619e7c56f");
        public static readonly Guid ConsumableId = new Guid("168d0edb-1e4d-47c1-b6cb-9cc76838eec3");
    }
}
