/*
 * Data-access contract for documents. Lookups go by id, production batch id, related document id
 * or barcode. Listing and counting take a DocumentFilter. First/Last/Next/Previous navigation and
 * one paging variant are scoped by document type and series ids. Writes go through
 * SaveDocumentAsync, SetDocumentStatusAsync (which takes a status code string) and SyncManyAsync
 * for batches.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface IDocumentService {
	Task<Document?> FindByIdAsync(Guid id, string[]? includes = null);
	Task<Document?> FindByProductionBatchIdAsync(Guid productionBatchId, string[]? includes = null);
	Task<Document?> FindByRelatedDocumentIdAsync(Guid id, string[]? includes = null);
	Task<Document?> FindByBarcodeAsync(string barcode, string[]? includes = null);
	Task<List<Document>> GetAllAsync(DocumentFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
	Task<int> GetCountAsync(DocumentFilter? filter = null, bool includeDeleted = false);
	Task<List<Document>> GetDocumentWithRelatedList(Guid id, string[]? includes = null);
	/// <summary>
	/// seriesId has no default, so callers must pass it explicitly, even when it is null;
	/// destinationLocationId is optional.
	/// </summary>
	Task<List<Document>> GetUpdatedSinceAsync(DateTime dateTime, Guid? seriesId, Guid? destinationLocationId = null, string[]? includes = null, bool includeDeleted = false);
	Task<Document?> GetFirstAsync(Guid documentTypeId, Guid seriesId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);
	Task<Document?> GetLastAsync(Guid documentTypeId, Guid seriesId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);
	/// <summary>
	/// Unlike GetFirstAsync and GetLastAsync, Next and Previous are declared with a non-nullable
	/// Document result.
	/// </summary>
	Task<Document> GetNextAsync(Guid documentTypeId, Guid seriesId, Guid currentId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);
	Task<Document> GetPreviousAsync(Guid documentTypeId, Guid seriesId, Guid currentId, List<OrderCriterion<Document>>? orderCriteria = null, string[]? includes = null);
	Task<DateTime?> GetLastDateAsync(Guid? documentTypeId, Guid? seriesId);
	/// <summary>
	/// Accepts the same seriesId and destinationLocationId scope as GetUpdatedSinceAsync and
	/// returns a nullable DateTime.
	/// </summary>
	Task<DateTime?> GetLastUpdatedAtAsync(Guid? seriesId = null, Guid? destinationLocationId = null, bool includeDeleted = false);
	Task<PaginatedResult<Document>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
	Task<PaginatedResult<Document>> GetPaginatedOfTypeAndSeriesAsync(Guid? documentTypeId, Guid? seriesId, int pageNumber, int pageSize, string? search = null, string[]? includes = null);

	Task<Document> SetDocumentStatusAsync(Guid documentId, string documentStatusCode);

	Task<Document> SaveDocumentAsync(Document document);

	/// <summary>
	/// This batch write returns a list of Documents, whereas the carrier and customer batch saves
	/// return a SaveManyResult.
	/// </summary>
	Task<List<Document>> SyncManyAsync(List<Document> documents);
}
