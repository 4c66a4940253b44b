/*
 * Header of a business document, holding its number, barcode, dates and references, its type and
 * status, and optional links to customer, supplier, carrier, driver, vehicle, locations, egg
 * grader, product, packaging, BOM and production data. Each link is a nullable Guid key paired
 * with a navigation property of the matching entity. The document also owns lists of lines,
 * production batch links and packaging material allocations. DocumentTypeId and DocumentStatusId
 * may match the fixed identifiers declared on DocumentType and DocumentStatus.
 */
using Shared.Common.Generics;

namespace Shared.Common.Entities
{
    public class Document : BaseDbEntity
    {
        public int Number { get; set; }
        public string Barcode { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        /// <summary>
        /// Only Date is required, so a document can exist without dispatch, promised delivery or
        /// lay dates.
        /// </summary>
        public DateTime? DispatchDate { get; set; }
        public DateTime? PromisedDeliveryDate { get; set; }
        public DateTime? LayDate { get; set; }
        public string SupplierDocumentReference { get; set; } = string.Empty;
        public string CustomerDocumentReference { get; set; } = string.Empty;
        public Guid? DocumentTypeId { get; set; }
        public Guid? DocumentStatusId { get; set; }
        public Guid? SeriesId { get; set; }
        public Guid? CustomerId { get; set; }
        public Guid? DeliveryCustomerAddressId { get; set; }
        public Guid? SupplierId { get; set; }
        public Guid? CarrierId { get; set; }
        public Guid? DriverId { get; set; }
        public Guid? VehicleId { get; set; }
        public Guid? OriginLocationId { get; set; }
        public Guid? DestinationLocationId { get; set; }
        public Guid? EggGraderId { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? ProductPackagingId { get; set; }
        public Guid? BOMId { get; set; }
        public Guid? ProductionBatchId { get; set; }
        public Guid? ProductionLotId { get; set; }
        /// <summary>
        /// The creator is recorded twice, as an employee key and as a user key, and either may be
        /// absent.
        /// </summary>
        public Guid? CreatedByEmployeeId { get; set; }
        public Guid? CreatedByUserId { get; set; }

        public DocumentType DocumentType { get; set; }
        public DocumentStatus DocumentStatus { get; set; }
        public Series Series { get; set; }
        public Customer Customer { get; set; }
        public CustomerAddress DeliveryCustomerAddress { get; set; }
        public Supplier Supplier { get; set; }
        public Carrier Carrier { get; set; }
        public Driver Driver { get; set; }
        public Vehicle Vehicle { get; set; }
        public Location OriginLocation { get; set; }
        public Location DestinationLocation { get; set; }
        public EggGrader EggGrader { get; set; }
        public Product Product { get; set; }
        public ProductPackaging ProductPackaging { get; set; }
        public BOM BOM { get; set; }
        public ProductionBatch ProductionBatch { get; set; }
        /// <summary>
        /// This navigation is typed Lot but keyed by ProductionLotId, not by a LotId field.
        /// </summary>
        public Lot ProductionLot { get; set; }

        public List<DocumentLine> DocumentLines { get; set; }
        public List<DocumentProductionBatch> DocumentProductionBatches { get; set; }
        public List<PackagingMaterialAllocation> PackagingMaterialAllocations { get; set; }
    }
}
