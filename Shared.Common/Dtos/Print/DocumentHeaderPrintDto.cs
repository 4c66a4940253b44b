/*
 * Gathers a document header for printing. It holds the type, series and number, status, dates,
 * barcode and both parties' references. Origin and destination, customer, supplier, delivery
 * address, driver, vehicle and carrier each come as their own print object.
 */
namespace Shared.Common.Dtos.Print
{
    public class DocumentHeaderPrintDto
    {
        public required string DocumentTypeCode { get; set; }
        public required string SeriesCode { get; set; }
        public required int Number { get; set; }
        public required string DocumentStatusCode { get; set; }
        public required DateTime Date { get; set; }
        /// <summary>
        /// DispatchDate is nullable yet required, so callers must still assign it, possibly to
        /// null.
        /// </summary>
        public required DateTime? DispatchDate { get; set; }
        public required string Barcode { get; set; }
        public required string SupplierDocumentReference { get; set; }
        public required string CustomerDocumentReference { get; set; }
        public required LocationPrintDto OriginLocation { get; set; }
        public required LocationPrintDto DestinationLocation { get; set; }
        public required CustomerPrintDto Customer { get; set; }
        public required SupplierPrintDto Supplier { get; set; }
        public required AddressPrintDto DeliveryAddress { get; set; }
        public required DriverPrintDto Driver { get; set; }
        public required VehiclePrintDto Vehicle { get; set; }
        public required CarrierPrintDto Carrier { get; set; }
    }
}
