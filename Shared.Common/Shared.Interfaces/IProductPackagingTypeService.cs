/*
 * Declares the asynchronous contract for product packaging types: lookup by Guid, full,
 * change-based and paged lists, ordered navigation, and save and delete. Writes go through
 * SaveAsync alone, with no separate add or update method. DeleteAsync reports its outcome as a
 * bool.
 */
using Shared.Common;
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IProductPackagingTypeService {
    Task<ProductPackagingType?> FindByIdAsync(Guid productPackagingTypeId, string[]? includes = null);
    Task<List<ProductPackagingType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<ProductPackagingType>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<ProductPackagingType>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    /// <summary>
    /// The navigation reads share optional order criteria. Their nullable results allow for
    /// stepping past either end of the sequence.
    /// </summary>
    Task<ProductPackagingType?> GetFirstAsync(List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);
    Task<ProductPackagingType?> GetLastAsync(List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);
    Task<ProductPackagingType?> GetNextAsync(Guid currentId, List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);
    Task<ProductPackagingType?> GetPreviousAsync(Guid currentId, List<OrderCriterion<ProductPackagingType>>? orderCriteria = null, string[]? includes = null);
    Task<ProductPackagingType> SaveAsync(ProductPackagingType productPackagingType);
    Task<bool> DeleteAsync(ProductPackagingType productPackagingType);
}
