/*
 * Declares asynchronous access to product to handling unit type mappings: lookup by Guid,
 * filtered, change-based and paged lists, and add, update and delete. There is no combined save
 * method here, so callers choose between AddAsync and UpdateAsync themselves.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IProductHandlingUnitTypeMappingService {
    Task<ProductHandlingUnitTypeMapping> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<ProductHandlingUnitTypeMapping>> GetAllAsync(ProductHandlingUnitTypeMappingFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
    Task<List<ProductHandlingUnitTypeMapping>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<ProductHandlingUnitTypeMapping>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<bool> DeleteAsync(ProductHandlingUnitTypeMapping entity);
    Task<ProductHandlingUnitTypeMapping> AddAsync(ProductHandlingUnitTypeMapping entity);
    Task<ProductHandlingUnitTypeMapping> UpdateAsync(ProductHandlingUnitTypeMapping entity);
}
