/*
 * Read-only contract for document types: list all, or only those updated since a given time.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IDocumentTypeService {
		Task<List<DocumentType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);

	Task<List<DocumentType>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
}
