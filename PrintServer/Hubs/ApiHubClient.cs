/*
 * Hands print requests arriving through the shared hub client to the document printing service and
 * reports each outcome as a boolean: true once the print call completes, false when it throws,
 * with the exception logged instead of passed on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Shared.Client.Hubs;
using Shared.Client.Services;
using Shared.Events.Interfaces;

namespace PrintServer.Hubs;

public class ApiHubClient : BaseApiHubClient
{
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly ILogger<ApiHubClient> _logger;

    public ApiHubClient(DocumentPrintingService documentPrintingService, IEntityEventStore entityEventStore, ILogger<ApiHubClient> logger)
        : base(entityEventStore)
    {
        _documentPrintingService = documentPrintingService;
        _logger = logger;
    }

    /// <summary>
    /// A null identifier list is forwarded unchanged, and the printing service decides what it
    /// selects.
    /// </summary>
    public override async Task<bool> Terminal_PrintPalletLabelsAsync(Guid documentId, string printer, string reportId, int numCopies, List<string>? handlingUnitIdentifiers = null)
    {
        try
        {
            await _documentPrintingService.PrintPalletLabels(documentId, printer, reportId, numCopies, handlingUnitIdentifiers);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error printing pallet labels");
            // Every exception type is caught, so a printing failure never faults the hub call and
            // the caller only sees false.
            return false;
        }
        return true;
    }

    public override async Task<bool> Terminal_PrintDocumentAsync(Guid documentId, string printer, string reportId, int numCopies)
    {
        try
        {
            // Passes a fixed false as the last argument.
            await _documentPrintingService.PrintDocument(documentId, printer, reportId, numCopies, false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error printing pallet labels");
            return false;
        }
        return true;
    }
}
