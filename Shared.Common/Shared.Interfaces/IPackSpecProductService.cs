/*
 * Declares read-only asynchronous queries for pack spec products, either all of them or those tied
 * to one product Guid.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IPackSpecProductService {
    Task<List<PackSpecProduct>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<PackSpecProduct>> GetByProductIdAsync(Guid productId, string[]? includes = null);
}
