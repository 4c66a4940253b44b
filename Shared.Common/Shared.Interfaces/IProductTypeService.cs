/*
 * Declares one asynchronous read returning all product types, optionally with related data and
 * deleted records.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IProductTypeService {
    Task<List<ProductType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
