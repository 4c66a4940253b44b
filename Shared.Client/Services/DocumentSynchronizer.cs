/*
 * Reads one document from this terminal's own document service, with its packaging material
 * allocations, and sends it to the hub as a one-item batch. It returns false, without throwing,
 * when offline, when the document is missing, or when reading or sending fails.
 */
using Microsoft.Extensions.Logging;
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Util;

namespace Shared.Client.Services;

/// <summary>
/// Sends a document saved through this terminal's <see cref="IDocumentService"/> to the API server, when connected.
/// </summary>
public class DocumentSynchronizer : IDocumentSynchronizer
{
    private readonly IApiClient _apiClient;
    private readonly IDocumentService _documentService;
    private readonly ILogger<DocumentSynchronizer> _logger;

    public DocumentSynchronizer(IApiClient apiClient, IDocumentService documentService, ILogger<DocumentSynchronizer> logger)
    {
        _apiClient = apiClient;
        _documentService = documentService;
        _logger = logger;
    }

    public async Task<bool> TrySyncDocument(Guid documentId)
    {
        // Checked first, so an offline terminal skips the local read.
        if (!_apiClient.IsConnected)
            return false;

        try
        {
            // Adds packaging material allocations to the shared includes so they travel with the
            // document.
            var document = await _documentService.FindByIdAsync(documentId, [.. DocumentUtil.DocumentIncludes, nameof(Document.PackagingMaterialAllocations)]);
            if (document == null)
                return false;

            await _apiClient.Hub.Document_SyncManyAsync([document]);
            return true;
        }
        catch (Exception e)
        {
            // A failure is logged with the document id and reported to the caller only through the
            // false result.
            _logger.LogError(e, "Erro ao sincronizar documento {DocumentId}", documentId);
            return false;
        }
    }
}
