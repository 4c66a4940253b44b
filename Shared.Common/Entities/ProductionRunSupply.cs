/*
 * Describes one supply entry of a production run: where the eggs come from (producer type and
 * code, lay date, infeed type, production system, pavillion, supplier, lot), its position through
 * SortOrder and IsNext, a track list kept as text in TracksStr, and a status. Each reference is
 * stored both as a nullable Id and as a navigation property.
 */
using Shared.Common.Enums;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class ProductionRunSupply : BaseDbEntity
    {
        public Guid? ProductionRunId { get; set; }
        public int MobaId { get; set; }
        public EggProducerTypeCode? EggProducerTypeCode { get; set; }
        public DateTime? LayDate { get; set; }
        public InfeedTypeCode? InfeedTypeCode { get; set; }
        public Guid? EggProductionSystemId { get; set; }
        public Guid? PavillionId { get; set; }
        public Guid? SupplierId { get; set; }
        public Guid? LotId { get; set; }
        public bool IsNext { get; set; }
        public int SortOrder { get; set; }
        public string EggProducerCode { get; set; } = string.Empty;
        public string TracksStr { get; set; } = string.Empty;
        public Guid? ProductionRunSupplyStatusId { get; set; }

        public EggProductionSystem EggProductionSystem { get; set; }
        public Location Pavillion { get; set; }
        public Supplier Supplier { get; set; }
        public ProductionRunSupplyStatus ProductionRunSupplyStatus { get; set; }

        /// <summary>
        /// Each ProductionRunSupplyBatch points back to its supply through ProductionRunSupplyId.
        /// </summary>
        public List<ProductionRunSupplyBatch> ProductionRunSupplyBatches { get; set; }
    }
}
