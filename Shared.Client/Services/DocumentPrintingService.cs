/*
 * Each print method first loads its data, then fetches the report file by id and hands both to the
 * printing service in one call. A missing document or report raises InvalidOperationException
 * before anything is printed. Document prints and pallet labels share one path: the document is
 * read with PrintIncludes, ToHeader maps its header once, and ToHandlingUnits groups its line
 * allocations into handling units. Packaging labels skip the document and print the given DTO as
 * it is. The ToPrintDto overloads map null to null, and callers store that null through the
 * null-forgiving operator.
 */
using Reporting.Interfaces;
using Shared.Client.Interfaces;
using Shared.Common.Dtos;
using Shared.Common.Dtos.Print;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Util;

namespace Shared.Client.Services;

/// <summary>
/// Prints documents, pallet labels and packaging labels: reads the document and the report through the API server
/// (or a document that has not reached it yet from this terminal's <see cref="IDocumentService"/>), maps them onto the
/// print DTOs and prints through the <see cref="IPrintingService"/>.
/// </summary>
public class DocumentPrintingService
{
    /// <summary>What the print reads of a document: <see cref="DocumentUtil.DocumentIncludes"/> and what that list lacks.</summary>
    private static readonly string[] PrintIncludes =
    [
        .. DocumentUtil.DocumentIncludes,
        nameof(Document.Driver),
        nameof(Document.Vehicle),
        $"{nameof(Document.OriginLocation)}.{nameof(Location.Country)}",
        $"{nameof(Document.DestinationLocation)}.{nameof(Location.Country)}",
        $"{nameof(Document.DeliveryCustomerAddress)}.{nameof(CustomerAddress.Country)}",
        $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.ProductPackaging)}",
        $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.Lot)}.{nameof(Lot.TradeLot)}",
    ];

    private readonly IApiClient _apiClient;
    private readonly IPrintingService _printingService;
    /// <summary>
    /// Optional. Only PrintDocument with localDocument set needs it, and GetDocumentAsync throws
    /// when it is absent.
    /// </summary>
    private readonly IDocumentService? _documentService;

    public DocumentPrintingService(IApiClient apiClient, IPrintingService printingService, IDocumentService? documentService = null)
    {
        _apiClient = apiClient;
        _printingService = printingService;
        _documentService = documentService;
    }

    /// <param name="localDocument">The document has not reached the API server: read it from this terminal.</param>
    public async Task PrintDocument(Guid documentId, string printer, string reportId, int numCopies, bool localDocument)
    {
        // Local documents come from this terminal's document service and others from the API
        // server hub; both reads use PrintIncludes.
        var document = await GetDocumentAsync(documentId, localDocument);
        // The header is built once and shared: it fills the document's own fields and becomes
        // OriginDocument on every handling unit below.
        var header = ToHeader(document);
        // A document without loaded lines prints with no lines and no handling units.
        var lines = document.DocumentLines ?? [];
        // Each line's HandlingUnits come from that line alone, while the document-level list
        // groups all lines. A handling unit filled by two lines therefore appears under each line
        // but only once in the document-level list, holding the products of both.
        var documentPrintDto = new DocumentPrintDto
        {
            DocumentTypeCode = header.DocumentTypeCode,
            SeriesCode = header.SeriesCode,
            Number = header.Number,
            DocumentStatusCode = header.DocumentStatusCode,
            Date = header.Date,
            DispatchDate = header.DispatchDate,
            Barcode = header.Barcode,
            SupplierDocumentReference = header.SupplierDocumentReference,
            CustomerDocumentReference = header.CustomerDocumentReference,
            OriginLocation = header.OriginLocation,
            DestinationLocation = header.DestinationLocation,
            Customer = header.Customer,
            Supplier = header.Supplier,
            DeliveryAddress = header.DeliveryAddress,
            Driver = header.Driver,
            Vehicle = header.Vehicle,
            Carrier = header.Carrier,
            DocumentLines = [.. lines.Select(line => new DocumentLinePrintDto
            {
                Description = line.Product?.Name ?? string.Empty,
                Product = ToPrintDto(line.Product)!,
                ProductPackaging = ToPrintDto(line.ProductPackaging)!,
                Uom = ToPrintDto(line.UOM)!,
                Quantity = line.Quantity,
                HandlingUnits = ToHandlingUnits([line], header),
            })],
            HandlingUnits = ToHandlingUnits(lines, header),
        };

        // The report is fetched only after the document is read and mapped, so a missing report
        // throws at this point.
        await _printingService.PrintAsync(printer, await GetReportAsync(reportId), documentPrintDto, numCopies);
    }

    /// <summary>Prints a label for each handling unit of the document, or for those listed.</summary>
    public async Task PrintPalletLabels(Guid documentId, string printer, string reportId, int numCopies, List<string>? handlingUnitIdentifiers = null)
    {
        // Pallet labels always read the document from the API server, never from the local
        // service.
        var document = await GetDocumentAsync(documentId, false);
        // A null identifier list keeps every handling unit. A given list keeps only exact,
        // case-sensitive matches, so an empty list keeps none and leads to the exception below.
        var labels = ToHandlingUnits(document.DocumentLines ?? [], ToHeader(document))
            .Where(hu => handlingUnitIdentifiers == null || handlingUnitIdentifiers.Contains(hu.HandlingUnitIdentifier))
            .ToList();

        // Also thrown when no allocation of the document has a handling unit.
        if (labels.Count == 0)
            throw new InvalidOperationException($"Documento {document.Number}: sem paletes para imprimir");

        // All labels go to the report as one list in a single print call.
        await _printingService.PrintAsync(printer, await GetReportAsync(reportId), labels, numCopies);
    }

    /// <summary>
    /// The caller's DTO is printed unchanged; only the report is looked up.
    /// </summary>
    public async Task PrintPackagingLabel(PackagingLabelDto packagingLabel, string printer, string reportId, int numCopies) =>
        await _printingService.PrintAsync(printer, await GetReportAsync(reportId), packagingLabel, numCopies);

    /// <summary>
    /// Throws when a local read is asked for without a document service, and when either source
    /// returns null.
    /// </summary>
    private async Task<Document> GetDocumentAsync(Guid documentId, bool localDocument)
    {
        var document = localDocument
            ? await (_documentService ?? throw new InvalidOperationException("Sem serviço local de documentos")).FindByIdAsync(documentId, PrintIncludes)
            : await _apiClient.Hub.Document_FindByIdAsync(documentId, PrintIncludes);

        return document ?? throw new InvalidOperationException($"Documento não encontrado: {documentId}");
    }

    /// <summary>
    /// A null report file from the hub becomes an exception naming the report id.
    /// </summary>
    private async Task<ReportFile> GetReportAsync(string reportId) =>
        await _apiClient.Hub.ReportFile_FindByIdAsync(reportId, true)
        ?? throw new InvalidOperationException($"Relatório não encontrado: {reportId}");

    /// <summary>
    /// Missing navigation properties become empty codes or null sub-DTOs rather than exceptions.
    /// Customer, supplier and carrier each keep only code, name and VAT number.
    /// </summary>
    private static DocumentHeaderPrintDto ToHeader(Document document) => new()
    {
        DocumentTypeCode = document.DocumentType?.Code ?? string.Empty,
        SeriesCode = document.Series?.Code ?? string.Empty,
        Number = document.Number,
        DocumentStatusCode = document.DocumentStatus?.Code ?? string.Empty,
        Date = document.Date,
        DispatchDate = document.DispatchDate,
        Barcode = document.Barcode,
        SupplierDocumentReference = document.SupplierDocumentReference,
        CustomerDocumentReference = document.CustomerDocumentReference,
        OriginLocation = ToPrintDto(document.OriginLocation)!,
        DestinationLocation = ToPrintDto(document.DestinationLocation)!,
        Customer = document.Customer == null ? null! : new() { Code = document.Customer.Code, Name = document.Customer.Name, VatNumber = document.Customer.VatNumber },
        Supplier = document.Supplier == null ? null! : new() { Code = document.Supplier.Code, Name = document.Supplier.Name, VatNumber = document.Supplier.VatNumber },
        DeliveryAddress = document.DeliveryCustomerAddress is not { } address ? null! : new()
        {
            Address = address.Address,
            PostalCode = address.PostalCode,
            City = address.City,
            Country = address.Country?.Name ?? string.Empty,
        },
        Driver = document.Driver == null ? null! : new() { Name = document.Driver.Name },
        Vehicle = document.Vehicle == null ? null! : new() { Model = document.Vehicle.Model, LicensePlate = document.Vehicle.LicensePlate },
        Carrier = document.Carrier == null ? null! : new() { Code = document.Carrier.Code, Name = document.Carrier.Name, VatNumber = document.Carrier.VatNumber },
    };

    /// <summary>The handling units that the lines' allocations fill (or take from), each with its products by lot.</summary>
    private static List<HandlingUnitPrintDto> ToHandlingUnits(IEnumerable<DocumentLine> lines, DocumentHeaderPrintDto header) => lines
        .SelectMany(line => line.DocumentLineAllocations ?? [])
        .Where(a => (a.DestinationHandlingUnit ?? a.OriginHandlingUnit) != null)
        .GroupBy(a => (a.DestinationHandlingUnit ?? a.OriginHandlingUnit).HandlingUnitIdentifier)
        .Select(hu => new HandlingUnitPrintDto
        {
            SeriesCode = (hu.First().DestinationHandlingUnit ?? hu.First().OriginHandlingUnit).SeriesCode,
            HandlingUnitIdentifier = hu.Key,
            OriginDocument = header,
            HandlingUnitProducts = [.. hu
                .GroupBy(a => (a.ProductId, a.ProductPackagingId, a.UOMId, a.LotId))
                .Select(g =>
                {
                    // Each group holds the allocations of one handling unit that share product,
                    // packaging, unit and lot ids. The unit is keyed by the destination's
                    // identifier, or the origin's when there is no destination. The first
                    // allocation's navigation properties therefore stand for the whole group, just
                    // as the unit's SeriesCode comes from the first allocation of the unit.
                    var allocation = g.First();
                    // Allocations of the same product, packaging, unit and lot into one handling
                    // unit merge into one printed row.
                    var quantity = g.Sum(a => a.Quantity);
                    // ContainedQuantity multiplies by the packaging's quantity, or by 1 without a
                    // packaging. For example, allocations of 3 and 2 packs of 12 give Quantity 5
                    // and ContainedQuantity 60.
                    return new HandlingUnitProductPrintDto
                    {
                        Product = ToPrintDto(allocation.Product)!,
                        ProductPackaging = ToPrintDto(allocation.ProductPackaging)!,
                        Uom = ToPrintDto(allocation.UOM)!,
                        Lot = new()
                        {
                            Code = allocation.Lot?.Code ?? string.Empty,
                            EggProducerCode = allocation.Lot?.EggProducerCode ?? string.Empty,
                            TradeLotCode = allocation.Lot?.TradeLot?.Code ?? string.Empty,
                            LayDate = allocation.Lot?.LayDate,
                            BestBeforeDate = allocation.Lot?.BestBeforeDate,
                        },
                        Quantity = quantity,
                        ContainedQuantity = quantity * (allocation.ProductPackaging?.Quantity ?? 1),
                    };
                })],
        })
        .ToList();

    /// <summary>
    /// A missing location gives null; missing address parts or a missing country give empty
    /// strings.
    /// </summary>
    private static LocationPrintDto? ToPrintDto(Location? location) => location == null ? null : new()
    {
        Name = location.Name,
        Address = new()
        {
            Address = location.Address ?? string.Empty,
            PostalCode = location.PostalCode ?? string.Empty,
            City = location.City ?? string.Empty,
            Country = location.Country?.Name ?? string.Empty,
        },
    };

    /// <summary>
    /// A null product gives null; only reference, barcode and name reach the report.
    /// </summary>
    private static ProductPrintDto? ToPrintDto(Product? product) =>
        product == null ? null : new() { Reference = product.Reference, Barcode = product.Barcode, Name = product.Name };

    /// <summary>
    /// A null packaging gives null; its quantity, GTIN and alternative reference reach the report.
    /// </summary>
    private static ProductPackagingPrintDto? ToPrintDto(ProductPackaging? packaging) => packaging == null ? null : new()
    {
        Name = packaging.Name,
        Quantity = packaging.Quantity,
        Gtin = packaging.GTIN,
        AltReference = packaging.AltReference,
    };

    /// <summary>
    /// A null unit gives null; the factor is copied along with the name and abbreviation.
    /// </summary>
    private static UomPrintDto? ToPrintDto(UOM? uom) =>
        uom == null ? null : new() { Name = uom.Name, Abbreviation = uom.Abbreviation, Factor = uom.Factor };
}
