/*
 * Data-access contract for drivers, following the carrier and customer pattern. It offers lookups
 * by id and code, a full listing, incremental fetch since a time, search paging, and
 * First/Last/Next/Previous navigation under optional OrderCriterion ordering. Writes are add,
 * update, save and delete for one driver, plus SaveManyAsync for batches.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface IDriverService {
		Task<Driver?> FindByIdAsync(Guid id, string[]? includes = null);

		Task<Driver?> FindByCodeAsync(string code, string[]? includes = null);

		Task<List<Driver>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);

		Task<List<Driver>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

		/// <summary>
		/// Unlike the carrier and customer services, this has no filter parameter, no second paging
		/// variant and no VAT lookup.
		/// </summary>
		Task<PaginatedResult<Driver>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
		
		Task<Driver?> GetFirstAsync(List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);
		
		Task<Driver?> GetLastAsync(List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);
		
		Task<Driver?> GetNextAsync(Guid currentId, List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);
		
		Task<Driver?> GetPreviousAsync(Guid currentId, List<OrderCriterion<Driver>>? orderCriteria = null, string[]? includes = null);

		Task<Driver> AddAsync(Driver driver);

		Task<Driver> UpdateAsync(Driver driver);

		Task<bool> DeleteAsync(Driver driver);

		Task<Driver> SaveAsync(Driver driver);

		Task<SaveManyResult> SaveManyAsync(List<Driver> drivers);
}
