/*
 * Declares storage and browsing of suppliers: lookup by id or code, filtered and changed-since
 * listing, paged search, ordered first, last, next and previous navigation, and single or bulk
 * saves plus delete. Unlike several sibling contracts, it offers no separate add and update calls.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ISupplierService
{
    Task<Supplier> FindByIdAsync(Guid id, string[]? includes = null);
    Task<Supplier> FindByCodeAsync(string code, string[]? includes = null);
    /// <summary>
    /// The optional SupplierFilter narrows the full list and also appears on the paged search.
    /// </summary>
    Task<List<Supplier>> GetAllAsync(SupplierFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
    Task<List<Supplier>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<Supplier>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, SupplierFilter? filter = null, string[]? includes = null);
    Task<Supplier> GetFirstAsync(List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);
    Task<Supplier> GetLastAsync(List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);
    Task<Supplier> GetNextAsync(Guid currentId, List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);
    Task<Supplier> GetPreviousAsync(Guid currentId, List<OrderCriterion<Supplier>>? orderCriteria = null, string[]? includes = null);
    Task<Supplier> SaveAsync(Supplier supplier);
    /// <summary>
    /// Saves like SaveAsync but wraps the outcome in Result&lt;Supplier&gt; instead of returning
    /// the bare entity.
    /// </summary>
    Task<Result<Supplier>> SaveAsync2(Supplier supplier);
    /// <summary>
    /// Saves a list in one call and reports through SaveManyResult rather than returning the
    /// suppliers.
    /// </summary>
    Task<SaveManyResult> SaveManyAsync(List<Supplier> suppliers);
    Task<bool> DeleteAsync(Supplier supplier);
}
