/*
 * Read-only contract for document statuses, found by string code or listed in full.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IDocumentStatusService {
		Task<DocumentStatus?> FindByCodeAsync(string code, string[]? includes = null);

		Task<List<DocumentStatus>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
