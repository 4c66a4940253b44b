/*
 * Read-only contract for the links between document types and document statuses: find one by id,
 * list all, list those for one document type, or fetch those updated since a given time.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IDocumentTypeDocumentStatusMappingService {
		Task<DocumentTypeDocumentStatusMapping?> FindByIdAsync(Guid id, string[]? includes = null);

		Task<List<DocumentTypeDocumentStatusMapping>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
		
		Task<List<DocumentTypeDocumentStatusMapping>> GetByDocumentTypeIdAsync(Guid documentTypeId, string[]? includes = null);

	Task<List<DocumentTypeDocumentStatusMapping>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
}
