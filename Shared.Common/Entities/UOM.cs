/*
 * Defines a unit of measure with a type, category, active and reference flags, and a factor tied
 * to an optional base unit.
 */
using Data.Entities.Enums;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class UOM : BaseDbEntity
    {
        public string Name { get; set; } = string.Empty;
        public string Abbreviation { get; set; } = string.Empty;
        public UomType UomType { get; set; }
        public Guid? CategoryId { get; set; }
        public Guid? BaseUomId { get; set; }
        public decimal Factor { get; set; }
        public bool IsReferenceUnit { get; set; }
        public bool Active { get; set; }
        public bool IsSystemBaseUnit { get; set; }

        /// <summary>
        /// BaseUom is another UOM row, so the entity refers to itself.
        /// </summary>
        public UOM BaseUom { get; set; }
        public UOMCategory Category { get; set; }

        /// <summary>
        /// Fixed Guid of one known unit row.
        /// </summary>
        public static readonly Guid BaseUnitId = new Guid("4f36f3fe-f2b6-4e92-8e3f-cce7c21c05d1");
    }
}
