/*
 * Data-access contract for customers, with the same shape as the carrier service. Lookups go by
 * id, code or VAT number, and listing can take a CustomerFilter. GetUpdatedSinceAsync fetches
 * incremental changes. There are two paging variants, plus First/Last/Next/Previous navigation
 * under optional OrderCriterion ordering. Single writes use add, update or save, and batches use
 * SaveManyAsync.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ICustomerService {
	Task<Customer?> FindByIdAsync(Guid id, string[]? includes = null);
	Task<Customer?> FindByCodeAsync(string code, string[]? includes = null);
	Task<Customer?> FindByVatNumberAsync(string vatNumber, string[]? includes = null);
	Task<List<Customer>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
	Task<List<Customer>> GetAllAsync(CustomerFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
	Task<PaginatedResult<Customer>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, CustomerFilter? filter = null, string[]? includes = null);
	/// <summary>
	/// Takes ordering criteria where GetPaginatedAsync takes a CustomerFilter.
	/// </summary>
	Task<PaginatedResult<Customer>> GetPaginated2Async(int pageNumber, int pageSize, string? search = null, List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);
	Task<Customer?> GetFirstAsync(List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);
	Task<Customer?> GetLastAsync(List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);
	/// <summary>
	/// Steps from currentId in the order given by orderCriteria, and returns null to allow for no
	/// next item.
	/// </summary>
	Task<Customer?> GetNextAsync(Guid currentId, List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);
	Task<Customer?> GetPreviousAsync(Guid currentId, List<OrderCriterion<Customer>>? orderCriteria = null, string[]? includes = null);

	Task<Customer> AddAsync(Customer customer);
	Task<Customer> UpdateAsync(Customer customer);

	Task<Customer> SaveAsync(Customer customer);
	/// <summary>
	/// Reports the batch outcome as a SaveManyResult rather than returning the customers.
	/// </summary>
	Task<SaveManyResult> SaveManyAsync(List<Customer> customers);
	Task<bool> DeleteAsync(Customer customer);
}
