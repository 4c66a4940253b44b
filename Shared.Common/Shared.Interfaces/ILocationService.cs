/*
 * Declares the asynchronous contract for locations: lookup by Guid, filtered, change-based and
 * paged lists, ordered navigation, and add, update, save and delete. Unlike GetAllAsync and the
 * paged read, GetUpdatedSinceAsync takes no LocationFilter, so change-based fetches cannot be
 * narrowed by one here.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface ILocationService {
    Task<Location?> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<Location>> GetAllAsync(LocationFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
    Task<List<Location>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    /// <summary>
    /// The paged read accepts both a free-text search and a LocationFilter alongside the page
    /// number and page size.
    /// </summary>
    Task<PaginatedResult<Location>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, LocationFilter? filter = null, string[]? includes = null);
    Task<Location?> GetFirstAsync(List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);
    Task<Location?> GetLastAsync(List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// Next steps forward from currentId under the optional order criteria. Its nullable result
    /// allows for there being no following location.
    /// </summary>
    Task<Location?> GetNextAsync(Guid currentId, List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);
    Task<Location?> GetPreviousAsync(Guid currentId, List<OrderCriterion<Location>>? orderCriteria = null, string[]? includes = null);
    Task<Location> AddAsync(Location location);
    Task<Location> UpdateAsync(Location location);
    Task<Location> SaveAsync(Location location);
    Task<bool> DeleteAsync(Location location);
}
