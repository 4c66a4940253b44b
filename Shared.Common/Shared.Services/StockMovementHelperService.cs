/*
 * Looks up the MS document type and the finished document status, then builds a finished Document
 * that moves one StockLevel's whole quantity from its location to a destination. The document has
 * one line with one allocation, both mirroring the stock level's product, packaging, lot and
 * handling unit. The method returns the document and does not save it.
 */
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Interfaces;

namespace Shared.Services;

/// <summary>Builds the internal stock movement (MS) document that moves a stock level to another location.</summary>
public class StockMovementHelperService
{
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;

    public StockMovementHelperService(
        IDocumentStatusService documentStatusService,
        IDocumentTypeService documentTypeService)
    {
        _documentStatusService = documentStatusService;
        _documentTypeService = documentTypeService;
    }

    public async Task<Document> CreateMSDocumentAsync(Series series, StockLevel stockLevel, Location destinationLocation)
    {
        // Loads every document type and filters in memory by Code; a missing MS type throws before
        // anything is built.
        List<DocumentType> documentTypes = await _documentTypeService.GetAllAsync();
        DocumentType msDocumentType = documentTypes.FirstOrDefault(d => d.Code == "MS")
            ?? throw new Exception("Tipo de documento MS não encontrado");

        // The document is created directly in the finished status; a missing status throws.
        DocumentStatus finishedDocumentStatus = await _documentStatusService.FindByCodeAsync("finished")
            ?? throw new Exception("Estado de documento finished não encontrado");

        // Origin and destination handling unit are the same id, so the stock keeps its handling
        // unit while changing location. The unit comes from the product, not the packaging.
        // Packaging, Lot and HandlingUnit may be null and then give null ids, but Product and
        // Location must be set.
        DocumentLineAllocation allocation = new()
        {
            ProductId = stockLevel.Product.Id,
            ProductPackagingId = stockLevel.ProductPackaging?.Id,
            UOMId = stockLevel.Product.UOMId,
            LotId = stockLevel.Lot?.Id,
            OriginLocationId = stockLevel.Location.Id,
            DestinationLocationId = destinationLocation.Id,
            OriginHandlingUnitId = stockLevel.HandlingUnit?.Id,
            DestinationHandlingUnitId = stockLevel.HandlingUnit?.Id,
            Quantity = stockLevel.Quantity,
        };

        // Date is local DateTime.Now; the header, line and allocation all carry the full stock
        // level quantity.
        return new Document
        {
            SeriesId = series.Id,
            DocumentTypeId = msDocumentType.Id,
            DocumentStatusId = finishedDocumentStatus.Id,
            Date = DateTime.Now,
            OriginLocationId = stockLevel.Location.Id,
            DestinationLocationId = destinationLocation.Id,
            DocumentLines =
            [
                new DocumentLine
                {
                    // The document has a single line, so it is numbered 1.
                    LineNumber = 1,
                    ProductId = stockLevel.Product.Id,
                    ProductPackagingId = stockLevel.ProductPackaging?.Id,
                    UOMId = stockLevel.Product.UOMId,
                    Quantity = stockLevel.Quantity,
                    DocumentLineAllocations = [allocation],
                }
            ],
        };
    }
}
