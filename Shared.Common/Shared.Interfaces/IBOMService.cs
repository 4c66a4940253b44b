/*
 * Contract for BOM records: find by id, list by product id or in full, add and update, and delete
 * with a bool result.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IBOMService {
	Task<BOM?> FindByIdAsync(Guid id, string[]? includes = null);

	Task<List<BOM>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);

	Task<List<BOM>> GetByProductIdAsync(Guid productId, string[]? includes = null);

	Task<BOM> AddAsync(BOM bom);

	Task<BOM> UpdateAsync(BOM bom);

	Task<bool> DeleteAsync(BOM bom);
}
