/*
 * Data-access contract for carriers. Lookups go by id, code or VAT number, and listing can take a
 * CarrierFilter. GetUpdatedSinceAsync fetches incremental changes. There are two paging variants,
 * plus First/Last/Next/Previous navigation under optional OrderCriterion ordering. Single writes
 * use AddAsync, UpdateAsync or SaveAsync, and batches use SaveManyAsync.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ICarrierService {
	Task<Carrier?> FindByIdAsync(Guid id, string[]? includes = null);
	Task<Carrier?> FindByCodeAsync(string code, string[]? includes = null);
	Task<Carrier?> FindByVatNumberAsync(string vatNumber, string[]? includes = null);
	Task<List<Carrier>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
	Task<List<Carrier>> GetAllAsync(CarrierFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
	Task<PaginatedResult<Carrier>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, CarrierFilter? filter = null, string[]? includes = null);
	/// <summary>
	/// Differs from GetPaginatedAsync by taking ordering criteria in place of a CarrierFilter.
	/// </summary>
	Task<PaginatedResult<Carrier>> GetPaginated2Async(int pageNumber, int pageSize, string? search = null, List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);
	Task<Carrier?> GetFirstAsync(List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);
	Task<Carrier?> GetLastAsync(List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);
	/// <summary>
	/// Moves relative to currentId within the order set by orderCriteria, and its nullable result
	/// allows for there being no neighbour.
	/// </summary>
	Task<Carrier?> GetNextAsync(Guid currentId, List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);
	Task<Carrier?> GetPreviousAsync(Guid currentId, List<OrderCriterion<Carrier>>? orderCriteria = null, string[]? includes = null);

	Task<Carrier> AddAsync(Carrier carrier);
	Task<Carrier> UpdateAsync(Carrier carrier);

	Task<Carrier> SaveAsync(Carrier carrier);
	/// <summary>
	/// Returns a SaveManyResult rather than the saved carriers.
	/// </summary>
	Task<SaveManyResult> SaveManyAsync(List<Carrier> customers);
	Task<bool> DeleteAsync(Carrier carrier);
}
