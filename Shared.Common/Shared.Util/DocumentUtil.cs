/*
 * Supplies include-path lists, one per document type, that name which related entities to bring
 * along with a Document, along with date and document-line helpers. Each path segment is written
 * with nameof, so the compiler checks every segment against the entity classes. AdjustTime maps a
 * date onto the current local day. ToOriginDocumentLines rewrites a document's lines in place so
 * they point back at that document. GetUnsentCustomerOrders loads confirmed EC and finished EX
 * documents through IDocumentService and subtracts exported quantities from order lines. The
 * remaining quantity is left on the loaded lines of the orders it returns.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Extensions;
using Shared.Interfaces;

namespace Shared.Util
{
    /// <summary>
    /// Has no fields. Every include list is rebuilt when it is read, and the methods work only on
    /// the document, date or service passed to them.
    /// </summary>
    public static class DocumentUtil
    {
        /// <summary>
        /// Include paths with carrier, customer with addresses and their country, delivery address,
        /// both header locations, status, type, series, and supplier with its product types and
        /// laying houses. Each line's product comes with purchase and sales UOMs, egg grade, egg
        /// size mappings, packagings, type, stock tracking type and UOMs. Each allocation comes
        /// with lot, locations, product and handling units. Only this list loads PackSpec on
        /// handling units. nameof on a chain such as Document.Customer.CustomerAddresses gives only
        /// the last name, so each segment gets its own nameof and the dots are added in the string.
        /// Being expression-bodied, the property returns a new array on every read.
        /// </summary>
        public static string[] DocumentIncludes =>
        [
            nameof(Document.Carrier),
            nameof(Document.Customer),
            $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}",
            $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}.{nameof(CustomerAddress.Country)}",
            nameof(Document.DeliveryCustomerAddress),
            nameof(Document.DestinationLocation),
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.DefaultPurchaseUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.DefaultSalesUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.EggGrade)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductEggSizeMappings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductEggSizeMappings)}.{nameof(ProductEggSizeMapping.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}.{nameof(HandlingUnit.PackSpec)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}.{nameof(HandlingUnit.PackSpec)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.DefaultPurchaseUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.DefaultSalesUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.EggGrade)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductEggSizeMappings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductEggSizeMappings)}.{nameof(ProductEggSizeMapping.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.OriginLocation),
            nameof(Document.Series),
            nameof(Document.Supplier),
            $"{nameof(Document.Supplier)}.{nameof(Document.Supplier.SupplierProductTypes)}",
            $"{nameof(Document.Supplier)}.{nameof(Document.Supplier.SupplierLayingHouses)}",
        ];
        /// <summary>
        /// Paths for EC documents: customer with addresses and country, delivery address, and lines
        /// with product type, packagings, product UOM and product UOMs, plus the line's UOM and
        /// packaging, then status, type and series. It names no allocations, locations, carrier or
        /// supplier. GetUnsentCustomerOrders also queries DocumentType.ECId documents, but it
        /// passes its own shorter literal list instead of this one.
        /// </summary>
        public static string[] DocumentECIncludes =>
        [
            nameof(Document.Customer),
            $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}",
            $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}.{nameof(CustomerAddress.Country)}",
            $"{nameof(Document.DeliveryCustomerAddress)}",
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.Series),
        ];
        /// <summary>
        /// The shortest list here: lines with product, product type, product UOMs with their UOM,
        /// the product UOM and the line UOM. It also has status, type and series, and the supplier
        /// with its product types. No customer, location, packaging or allocation paths are named.
        /// </summary>
        public static string[] DocumentRFIncludes =>
        [
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.Series),
            nameof(Document.Supplier),
            $"{nameof(Document.Supplier)}.{nameof(Document.Supplier.SupplierProductTypes)}",
        ];
        /// <summary>
        /// Paths for EX documents: carrier, customer with addresses and country, delivery address,
        /// origin location, status, type and series. Lines come with product details, packaging and
        /// UOM. Allocations come with lot, both handling units, origin location, UOM and the
        /// allocation product's type and stock tracking type. Unlike DocumentIncludes, it names no
        /// destination location, supplier or PackSpec. GetUnsentCustomerOrders loads finished EX
        /// documents with its own literal list, not this one.
        /// </summary>
        public static string[] DocumentEXIncludes =>
        [
            nameof(Document.Carrier),
            nameof(Document.Customer),
            $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}",
            $"{nameof(Document.Customer)}.{nameof(Document.Customer.CustomerAddresses)}.{nameof(CustomerAddress.Country)}",
            $"{nameof(Document.DeliveryCustomerAddress)}",
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.OriginLocation),
            nameof(Document.Series),
        ];
        /// <summary>
        /// Paths for OP documents. This is the only list that names the header Product, with its
        /// BOMs, egg production system, packagings, type and stock tracking type. It also loads the
        /// header BOM with its lines, egg grader, production lot with its trade lot, header
        /// packaging, both locations and series. Production batches are reached through
        /// DocumentProductionBatches, which appears only as the start of a two-level path.
        /// Allocations bring their lot with egg production system, lot type, product and series,
        /// plus their production batch.
        /// </summary>
        public static string[] DocumentOPIncludes =>
        [
            $"{nameof(Document.DestinationLocation)}",
            $"{nameof(Document.DocumentType)}",
            $"{nameof(Document.DocumentStatus)}",
            $"{nameof(Document.BOM)}",
            $"{nameof(Document.BOM)}.{nameof(BOM.Lines)}",
            $"{nameof(Document.DocumentLines)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.EggProductionSystem)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.LotType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Series)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.ProductionBatch)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.EggGrader)}",
            $"{nameof(Document.ProductionLot)}",
            $"{nameof(Document.ProductionLot)}.{nameof(Lot.TradeLot)}",
            $"{nameof(Document.OriginLocation)}",
            $"{nameof(Document.Product)}",
            $"{nameof(Document.Product)}.{nameof(Product.BOMs)}",
            $"{nameof(Document.Product)}.{nameof(Product.EggProductionSystem)}",
            $"{nameof(Document.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentProductionBatches)}.{nameof(DocumentProductionBatch.ProductionBatch)}",
            $"{nameof(Document.ProductPackaging)}",
            $"{nameof(Document.Series)}",
        ];

        /// <summary>
        /// Paths for LP documents, the longest list in the class. Compared with DocumentOPIncludes,
        /// it drops the header Product and adds a header ProductionBatch with its packing center
        /// location and a BOM with lines on each document line. It also adds egg size data: EggSize
        /// and ProductEggSizeMappings on line, allocation and lot products, and EggSize and
        /// ProductPackaging on each allocation. Allocation products also carry purchase and sales
        /// UOMs and egg grade.
        /// </summary>
        public static string[] DocumentLPIncludes =>
        [
            $"{nameof(Document.DestinationLocation)}",
            $"{nameof(Document.ProductionBatch)}",
            $"{nameof(Document.ProductionBatch)}.{nameof(ProductionBatch.PackingCenterLocation)}",
            $"{nameof(Document.DocumentType)}",
            $"{nameof(Document.DocumentStatus)}",
            $"{nameof(Document.BOM)}",
            $"{nameof(Document.BOM)}.{nameof(BOM.Lines)}",
            $"{nameof(Document.DocumentLines)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.BOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.BOM)}.{nameof(BOM.Lines)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.EggProductionSystem)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.LotType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Product)}.{nameof(Product.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Product)}.{nameof(Product.ProductEggSizeMappings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Product)}.{nameof(Product.ProductEggSizeMappings)}.{nameof(ProductEggSizeMapping.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.Series)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.DefaultPurchaseUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.DefaultSalesUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.EggGrade)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductEggSizeMappings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductEggSizeMappings)}.{nameof(ProductEggSizeMapping.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.ProductionBatch)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.DefaultPurchaseUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.DefaultSalesUOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.EggGrade)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.EggSize)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.EggGrader)}",
            $"{nameof(Document.ProductionLot)}",
            $"{nameof(Document.ProductionLot)}.{nameof(Lot.TradeLot)}",
            $"{nameof(Document.OriginLocation)}",
            $"{nameof(Document.DocumentProductionBatches)}.{nameof(DocumentProductionBatch.ProductionBatch)}",
            $"{nameof(Document.ProductPackaging)}",
            $"{nameof(Document.Series)}",
        ];
        /// <summary>
        /// Paths for RM documents: both locations, status, type, series, and the supplier with its
        /// product types and laying houses. Lines come with product details, packaging and UOM.
        /// Allocations come with handling units, lot, origin location, UOM, and a product with its
        /// UOMs, type and stock tracking type. As a set, it equals DocumentMSIncludes plus the
        /// supplier paths and the allocation product's UOM paths.
        /// </summary>
        public static string[] DocumentRMIncludes =>
        [
            nameof(Document.DestinationLocation),
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.OriginLocation),
            nameof(Document.Series),
            nameof(Document.Supplier),
            $"{nameof(Document.Supplier)}.{nameof(Document.Supplier.SupplierProductTypes)}",
            $"{nameof(Document.Supplier)}.{nameof(Document.Supplier.SupplierLayingHouses)}",
        ];
        /// <summary>
        /// Paths for MS documents: both locations, status, type and series. Lines come with product
        /// type, packagings, stock tracking type, UOMs and packaging. Allocations come with
        /// handling units, lot, origin location, UOM and the product's type and stock tracking
        /// type. It names no customer, supplier or carrier.
        /// </summary>
        public static string[] DocumentMSIncludes =>
        [
            nameof(Document.DestinationLocation),
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.OriginLocation),
            nameof(Document.Series),
        ];
        /// <summary>
        /// Holds the same paths in the same order as DocumentMSIncludes. The two are separate
        /// properties, so an edit to one list leaves the other unchanged and each must be updated
        /// on its own.
        /// </summary>
        public static string[] DocumentGRIncludes =>
        [
            nameof(Document.DestinationLocation),
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.OriginLocation),
            nameof(Document.Series),
        ];
        /// <summary>
        /// Paths for GT documents: the DocumentMSIncludes paths plus PackagingMaterialAllocations,
        /// which no other list names. Those allocations come with their locations, handling units,
        /// lot, UOM and the product's type and stock tracking type.
        /// nameof(DocumentPackagingMaterialAllocation.Product.ProductType) yields just ProductType,
        /// so that entry reads PackagingMaterialAllocations.Product.ProductType. The packaging
        /// allocation's Product has no entry of its own; only its two child paths are listed.
        /// </summary>
        public static string[] DocumentGTIncludes =>
        [
            nameof(Document.DestinationLocation),
            nameof(Document.DocumentLines),
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductPackagings)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.ProductUoms)}.{nameof(ProductUom.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.Product)}.{nameof(Product.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.ProductPackaging)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.UOM)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.OriginLocation)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.ProductType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Product)}.{nameof(Product.StockTrackingType)}",
            $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.UOM)}",
            nameof(Document.DocumentStatus),
            nameof(Document.DocumentType),
            nameof(Document.OriginLocation),
            nameof(Document.PackagingMaterialAllocations),
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.DestinationLocation)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.DestinationHandlingUnit)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.Lot)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.OriginLocation)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.OriginHandlingUnit)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.Product)}.{nameof(DocumentPackagingMaterialAllocation.Product.ProductType)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.Product)}.{nameof(DocumentPackagingMaterialAllocation.Product.StockTrackingType)}",
            $"{nameof(Document.PackagingMaterialAllocations)}.{nameof(DocumentPackagingMaterialAllocation.UOM)}",
            nameof(Document.Series),
        ];
        /// <summary>
        /// Maps a date onto the current local day. With today as day D, D 08:00 returns the clock
        /// time of the call, and D+1 08:00 returns D+1 00:00. D−1 08:00 is handed whole to the
        /// EndOfDay extension from Shared.Extensions. The time of day in the input is dropped in
        /// the today and later-day branches. DateTime comparison uses ticks and ignores Kind, so a
        /// UTC value is judged by its raw clock value against the local DateTime.Today.
        /// </summary>
        public static DateTime AdjustTime(DateTime dateTime)
        {
            // This check has to come first. A value later today is not below DateTime.Today, so
            // without the check it would fall into the later-day branch and be cut to today's
            // midnight.
            if (dateTime.Date == DateTime.Today)
            {
                // Returns the current local time with Kind Local, whatever the Kind of the input.
                return DateTime.Now;
            }
            else return dateTime < DateTime.Today
                ? dateTime.EndOfDay()
                : dateTime.Date;
        }

        /// <summary>
        /// Turns the lines of <paramref name="originDocument"/> into new lines that name it as their origin: ordered quantity from the quantity, quantity 0, no ids.
        /// </summary>
        public static List<DocumentLine> ToOriginDocumentLines(Document originDocument)
        {
            // Works on the origin document's own line objects, not copies. After the call,
            // originDocument.DocumentLines holds the rewritten lines, with ids cleared and
            // quantities zeroed, and the same list is handed back. A null DocumentLines simply
            // skips the loop.
            foreach (var documentLine in originDocument.DocumentLines ?? [])
            {
                // Taken from originDocument.Id, which this method never clears; only the lines'
                // own ids are nulled below.
                documentLine.OriginDocumentId = originDocument.Id;
                // Must run before Id is set to null further down; swapping the two steps would
                // store null as the origin line id.
                documentLine.OriginDocumentLineId = documentLine.Id;
                documentLine.OriginDocumentLineNumber = documentLine.LineNumber;
                // The old quantity moves to OrderedQuantity before Quantity is zeroed: a line with
                // Quantity 12 leaves with OrderedQuantity 12 and Quantity 0.
                documentLine.OrderedQuantity = documentLine.Quantity;
                documentLine.Quantity = 0;
                // With Id and DocumentId null, the line no longer names its own record or an
                // owning document. The caller decides which document it is attached to.
                documentLine.Id = null;
                documentLine.DocumentId = null;
            }

            // Returns the same list the loop changed. When DocumentLines is null, this is a fresh
            // empty list that is not stored back on the document.
            return originDocument.DocumentLines ?? [];
        }

        /// <summary>
        /// Finds confirmed EC orders whose packaged-egg lines still have quantity beyond what
        /// finished EX documents have exported from them. It subtracts from each qualifying order
        /// line the quantity of every export line whose OriginDocumentLineId points at it. It then
        /// returns each order with at least one such line still above zero. The returned documents
        /// are the loaded instances, with Quantity on qualifying lines overwritten by the
        /// remainder. Their DocumentLines still hold every loaded line, including non-egg lines and
        /// lines netted to zero or below.
        /// </summary>
        public static async Task<List<Document>> GetUnsentCustomerOrders(IDocumentService documentService, DateTime minPromisedDeliveryDate, EggProductionSystem? eggProductionSystem = null)
        {
            // One literal list serves both queries. The filter below reads
            // Product.ProductType.Code and Product.EggProductionSystemId through these paths.
            // Customer and DocumentLines.UOM are not read here, but they come back on the returned
            // documents.
            string[] includes = ["Customer", "DocumentLines", "DocumentLines.Product", "DocumentLines.Product.ProductType", "DocumentLines.UOM"];
            // Only confirmed EC documents are candidates. The delivery-date limit is set on this
            // order query alone, not on the export query below.
            var documentFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.ECId,
                DocumentStatusIds = [DocumentStatus.ConfirmedId],
                MinPromisedDeliveryDate = minPromisedDeliveryDate
            };
            var orders = await documentService.GetAllAsync(documentFilter, includes);
            // Exports are loaded with Finished status only and no date limit. Finished EX
            // documents count against an order whatever their dates, while exports in any other
            // status do not reduce the open quantity.
            var exportFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.EXId,
                DocumentStatusIds = [DocumentStatus.FinishedId],
            };
            // The export side needs only each line's OriginDocumentLineId and Quantity, but it
            // shares the includes array with the order query.
            var exports = await documentService.GetAllAsync(exportFilter, includes);
            // Flattens orders into document-and-line pairs. It keeps lines whose product type code
            // is packagedegg and whose product has an egg production system, narrowed to
            // eggProductionSystem.Id when one is given; a null eggProductionSystem keeps every
            // system. The ?. chain makes a line with no Product or ProductType fail the first
            // test, so && stops before Product.EggProductionSystemId is read. Each order's
            // DocumentLines is read without a null check.
            var data = orders.SelectMany(x => x.DocumentLines.Select(y => new { document = x, line = y }))
                .Where(x => x.line.Product?.ProductType?.Code == "packagedegg" && x.line.Product.EggProductionSystemId != null && (eggProductionSystem == null || x.line.Product.EggProductionSystemId == eggProductionSystem.Id))
                .ToList();
            // Ids of the kept order lines. Export lines pointing at non-egg lines, or at lines of
            // another egg production system, never match this list and are ignored.
            var lineIds = data.Select(x => x.line.Id).ToList();

            // Export lines that point at one of the kept order lines. There is no ToList here, so
            // this query, including the List.Contains scan, runs again for each order line in the
            // loop below.
            var lines = exports.SelectMany(x => x.DocumentLines.Select(y => new { document = x, line = y }))
                .Where(x => x.line.OriginDocumentLineId != null && lineIds.Contains(x.line.OriginDocumentLineId.Value));
            // Each pair holds the very DocumentLine object of the loaded order. DocumentLine must
            // be a class, since the read-only anonymous property is written through, so the
            // subtraction changes the order itself.
            foreach (var d in data)
            {
                // Every export line pointing at this order line is subtracted, across all finished
                // exports, so split shipments add up.
                foreach (var l in lines.Where(l => l.line.OriginDocumentLineId == d.line.Id))
                {
                    // Ordered 10 with exports of 4 and 3 leaves 3; with exports of 4 and 6 it
                    // leaves 0.
                    d.line.Quantity -= l.line.Quantity;
                }
            }
            // Lines netted to zero or below are dropped from the working list. An over-shipped
            // line, ordered 10 and exported 12, ends at −2 and counts as sent.
            data = data.Where(x => x.line.Quantity > 0).ToList();
            // Groups the remaining pairs by the line's DocumentId and takes the document of the
            // first pair in each group. An order with several open lines therefore appears once,
            // in the order its first open line was met. The Count check reads the document's whole
            // DocumentLines collection, not just its open lines.
            return data.GroupBy(x => x.line.DocumentId).Select(x => x.First().document).Where(x => x.DocumentLines.Count != 0).ToList();
        }
    }
}
