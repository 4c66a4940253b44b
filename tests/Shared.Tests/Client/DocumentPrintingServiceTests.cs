/*
 * Checks that DocumentPrintingService asks for every include path in ReadByThePrint when it reads
 * a document, both from the API hub and from the local document service. Both FindByIdAsync fakes
 * share one local function. That function records the include array it receives and returns the
 * same document with no lines. The report file lookup returns an empty ReportFile, and printing
 * finishes at once.
 */
using Reporting.Interfaces;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Tests.Common;

namespace Shared.Tests.Client;

/// <summary>Printing a document or its pallet labels: the real API server loads only the parts of a document that are asked for.</summary>
public class DocumentPrintingServiceTests
{
    /// <summary>Every part of a document that the print DTOs are filled from.</summary>
    private static readonly string[] ReadByThePrint =
    [
        "DocumentType", "Series", "DocumentStatus", "Customer", "Supplier", "Carrier", "Driver", "Vehicle",
        "OriginLocation", "OriginLocation.Country", "DestinationLocation", "DestinationLocation.Country",
        "DeliveryCustomerAddress", "DeliveryCustomerAddress.Country",
        "DocumentLines", "DocumentLines.Product", "DocumentLines.ProductPackaging", "DocumentLines.UOM",
        "DocumentLines.DocumentLineAllocations", "DocumentLines.DocumentLineAllocations.DestinationHandlingUnit",
        "DocumentLines.DocumentLineAllocations.OriginHandlingUnit", "DocumentLines.DocumentLineAllocations.Product",
        "DocumentLines.DocumentLineAllocations.ProductPackaging", "DocumentLines.DocumentLineAllocations.UOM",
        "DocumentLines.DocumentLineAllocations.Lot", "DocumentLines.DocumentLineAllocations.Lot.TradeLot",
    ];

    [Fact]
    public async Task AsksTheApiServerAndThisTerminalForEverythingThePrintReads()
    {
        var document = new Document { Id = Guid.NewGuid(), DocumentLines = [] };
        // One entry per document read, holding the include paths of that read.
        var asked = new List<string[]>();
        Task<Document?> Find(object?[] args)
        {
            // The include paths are taken from the second argument of FindByIdAsync on either
            // service.
            asked.Add((string[])args[1]!);
            return Task.FromResult<Document?>(document);
        }
        var hub = Fake<IApiHub>.With(("Document_FindByIdAsync", Find), ("ReportFile_FindByIdAsync", _ => Task.FromResult<ReportFile?>(new ReportFile())));
        var service = new DocumentPrintingService(
            Fake<IApiClient>.With(("get_Hub", _ => hub)),
            Fake<IPrintingService>.With(("PrintAsync", _ => Task.CompletedTask)),
            Fake<IDocumentService>.With(("FindByIdAsync", Find)));

        // One print with localDocument false and one with true, so both reads are exercised.
        await service.PrintDocument(document.Id!.Value, "P1", "Guia", 1, localDocument: false);
        await service.PrintDocument(document.Id!.Value, "P1", "Guia", 1, localDocument: true);

        // Exactly one document read per print; a repeated or skipped read changes this count.
        Assert.Equal(2, asked.Count);
        // Except leaves only the paths the print needs but the read did not ask for, so extra
        // includes are allowed.
        Assert.All(asked, includes => Assert.Empty(ReadByThePrint.Except(includes)));
    }
}
