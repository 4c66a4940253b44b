/*
 * Declares the asynchronous contract for pack specs: lookup by Guid or code, full, change-based
 * and paged lists, ordered navigation, and add, update, delete and save writes. The navigation
 * reads return nullable results, while both find methods declare non-nullable ones.
 */
using Shared.Common;
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IPackSpecService {
    Task<PackSpec> FindByIdAsync(Guid id, string[]? includes = null);
    Task<PackSpec> FindByCodeAsync(string code, string[]? includes = null);
    Task<List<PackSpec>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<PackSpec>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<PackSpec>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<PackSpec?> GetFirstAsync(List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);
    Task<PackSpec?> GetLastAsync(List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// Next and previous step from currentId under the optional order criteria. Pass the same
    /// criteria used for first or last to keep one order.
    /// </summary>
    Task<PackSpec?> GetNextAsync(Guid currentId, List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);
    Task<PackSpec?> GetPreviousAsync(Guid currentId, List<OrderCriterion<PackSpec>>? orderCriteria = null, string[]? includes = null);
    Task<PackSpec> AddAsync(PackSpec packSpec);
    Task<PackSpec> UpdateAsync(PackSpec packSpec);
    Task<bool> DeleteAsync(PackSpec packSpec);

    Task<PackSpec> SaveAsync(PackSpec packSpec);
}
