/*
 * Product master record with references, name, GTIN, barcode, expiration days, and flags for
 * quality control, purchase and sale. Egg attributes are optional keys to a grade, production
 * system, size and defect. Five PropertyRequirement settings cover egg production system, producer
 * code, lay date, production date and best-before date. It links to a type, UOMs, a stock tracking
 * type and an activity status, and it owns lists of BOMs, suppliers, UOMs, handling unit type
 * mappings, packagings, pack specs and egg sizes.
 */
using Shared.Common.Enums;
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Product : BaseDbEntity
    {
        public string Reference { get; set; } = string.Empty;
        public string AltReference { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string GTIN { get; set; } = string.Empty;
        public string Barcode { get; set; } = string.Empty;
        public int ExpirationDays { get; set; }
        public bool HasQualityControl { get; set; }
        public bool CanBePurchased { get; set; }
        public bool CanBeSold { get; set; }
        public PropertyRequirement EggProductionSystemRequirement { get; set; }
        public PropertyRequirement EggProducerCodeRequirement { get; set; }
        public PropertyRequirement LayDateRequirement { get; set; }
        public PropertyRequirement ProductionDateRequirement { get; set; }
        public PropertyRequirement BestBeforeDateRequirement { get; set; }
        public Guid? ProductTypeId { get; set; }
        /// <summary>
        /// There are three separate UOM keys, one for the base UOM and one each for the purchase
        /// and sales defaults, and each has its own navigation property.
        /// </summary>
        public Guid? UOMId { get; set; }
        public Guid? DefaultPurchaseUOMId { get; set; }
        public Guid? DefaultSalesUOMId { get; set; }
        public Guid? EggGradeId { get; set; }
        public Guid? EggProductionSystemId { get; set; }
        public Guid? EggSizeId { get; set; }
        public Guid? EggDefectId { get; set; }
        public Guid? StockTrackingTypeId { get; set; }
        /// <summary>
        /// This key may equal ActivityStatus.ActiveId.
        /// </summary>
        public Guid? ActivityStatusId { get; set; }

        public ProductType ProductType { get; set; }
        public UOM UOM { get; set; }
        public UOM DefaultPurchaseUOM { get; set; }
        public UOM DefaultSalesUOM { get; set; }
        public EggGrade EggGrade { get; set; }
        public EggProductionSystem EggProductionSystem { get; set; }
        public EggSize EggSize { get; set; }
        public EggDefect EggDefect { get; set; }
        public StockTrackingType StockTrackingType { get; set; }
        public ActivityStatus ActivityStatus { get; set; }

        /// <summary>
        /// These collections have no initializer, so they stay null until something assigns or
        /// loads them.
        /// </summary>
        public List<BOM> BOMs { get; set; }
        public List<ProductSupplier> ProductSuppliers { get; set; }
        public List<ProductUom> ProductUoms { get; set; }
        public List<ProductHandlingUnitTypeMapping> ProductHandlingUnitTypeMappings { get; set; }
        public List<ProductPackaging> ProductPackagings { get; set; }
        public List<PackSpecProduct> PackSpecProducts { get; set; }
        public List<ProductEggSizeMapping> ProductEggSizeMappings { get; set; }
    }
}
