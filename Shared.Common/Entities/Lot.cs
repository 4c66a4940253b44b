/*
 * Lot of one Product with its own code, the supplier's lot code, an egg producer code and optional
 * lay and best-before dates. It is typed by LotType and tied to a Series. It may also point to an
 * EggProductionSystem and a TradeLot.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Lot : BaseDbEntity
    {
        public string Code { get; set; } = string.Empty;
        public string SupplierLotCode { get; set; } = string.Empty;
        public string EggProducerCode { get; set; } = string.Empty;
        public DateTime? LayDate { get; set; }
        public DateTime? BestBeforeDate { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? LotTypeId { get; set; }
        public Guid? SeriesId { get; set; }
        public Guid? EggProductionSystemId { get; set; }
        public Guid? TradeLotId { get; set; }

        public Product Product { get; set; }
        public LotType LotType { get; set; }
        public Series Series { get; set; }
        public EggProductionSystem EggProductionSystem { get; set; }
        public TradeLot TradeLot { get; set; }
    }
}
