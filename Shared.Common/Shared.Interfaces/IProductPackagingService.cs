/*
 * Declares one asynchronous read returning all product packagings.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IProductPackagingService {
    Task<List<ProductPackaging>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
