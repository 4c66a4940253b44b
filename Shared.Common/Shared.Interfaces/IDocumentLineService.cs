/*
 * Contract for document lines: list all, list by parent document id, add and update, with no
 * delete declared.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IDocumentLineService {
		Task<List<DocumentLine>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);

		Task<List<DocumentLine>> GetByDocumentIdAsync(Guid documentId, string[]? includes = null);

		Task<DocumentLine> AddAsync(DocumentLine documentLine);

		Task<DocumentLine> UpdateAsync(DocumentLine documentLine);
}
