/*
 * Declares the asynchronous contract for handling unit types: lookup by Guid, full and
 * change-based lists, paged search, ordered navigation, and add, update, save and delete. The
 * navigation reads return nullable results, so callers must handle null. FindByIdAsync declares a
 * non-nullable result.
 */
using Shared.Common;
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IHandlingUnitTypeService {
    Task<HandlingUnitType> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<HandlingUnitType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<HandlingUnitType>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<HandlingUnitType>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);


    Task<bool> DeleteAsync(HandlingUnitType entity);
    /// <summary>
    /// First and last take optional order criteria. Passing the same list to next and previous
    /// keeps stepping in one order.
    /// </summary>
    Task<HandlingUnitType?> GetFirstAsync(List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);
    Task<HandlingUnitType?> GetLastAsync(List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// currentId marks the position to step from under the given criteria.
    /// </summary>
    Task<HandlingUnitType?> GetNextAsync(Guid currentId, List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);
    Task<HandlingUnitType?> GetPreviousAsync(Guid currentId, List<OrderCriterion<HandlingUnitType>>? orderCriteria = null, string[]? includes = null);
    Task<HandlingUnitType> AddAsync(HandlingUnitType entity);
    Task<HandlingUnitType> UpdateAsync(HandlingUnitType entity);
    Task<HandlingUnitType> SaveAsync(HandlingUnitType entity);
}
