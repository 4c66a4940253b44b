/*
 * Declares one asynchronous query that takes a pack spec product, a quantity and a location Guid,
 * and returns packaging material stock models.
 */
using Shared.Common.Entities;
using Shared.Common.Models;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IPackagingMaterialService {
    Task<List<PackagingMaterialStockModel>> GetPackagingMaterialStockAsync(PackSpecProduct packSpecProduct, decimal quantity, Guid locationId);
}
