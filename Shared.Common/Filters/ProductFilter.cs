/*
 * Product criteria: product types, activity status, egg grade, egg defect and production systems,
 * plus nullable flags for having a BOM, packaging or stock; each property can be left unset.
 */
namespace Shared.Common.Filters
{
    public class ProductFilter
    {
        public List<Guid>? ProductTypeIds { get; set; }
        public Guid? ActivityStatusId { get; set; }
        public Guid? EggGradeId { get; set; }
        public Guid? EggDefectId { get; set; }
        public List<Guid>? EggProductionSystemIds { get; set; }
        public bool? HasBOM { get; set; }
        public bool? HasProductPackaging { get; set; }
        public bool? HasStock { get; set; }
    }
}
