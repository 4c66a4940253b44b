/*
 * Read-only contract returning the allocations that belong to one document line.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IDocumentLineAllocationService {
		Task<List<DocumentLineAllocation>> GetByDocumentLineIdAsync(Guid documentLineId, string[]? includes = null);
}
