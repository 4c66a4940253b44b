/*
 * Declares asynchronous access to product to egg size mappings: filtered and change-based lists,
 * lookup by Guid or by product Guid, and add, update and delete. Only GetAllAsync accepts a
 * ProductEggSizeMappingFilter. GetByProductIdAsync narrows by product directly.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IProductEggSizeMappingService {
    Task<List<ProductEggSizeMapping>> GetAllAsync(ProductEggSizeMappingFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
    Task<List<ProductEggSizeMapping>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);

    Task<ProductEggSizeMapping?> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<ProductEggSizeMapping>> GetByProductIdAsync(Guid productId, string[]? includes = null);
    Task<ProductEggSizeMapping> AddAsync(ProductEggSizeMapping productEggSizeMapping);
    Task<ProductEggSizeMapping> UpdateAsync(ProductEggSizeMapping productEggSizeMapping);
    Task<bool> DeleteAsync(ProductEggSizeMapping productEggSizeMapping);
}
