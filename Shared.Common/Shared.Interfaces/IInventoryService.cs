/*
 * Declares asynchronous stock queries, most taking an optional InventoryFilter. They cover raw
 * stock levels and stock levels, movement history, a single product's balance, and current stock
 * for a set of products. Handling units in a location can be narrowed by product type when
 * productTypeId is not null.
 */
using Shared.Common.Models;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IInventoryService {
    Task<List<RawStockLevel>> GetRawStockLevelsAsync(InventoryFilter? filter = null);
    Task<List<StockLevel>> GetStockLevelsAsync(InventoryFilter? filter = null);
    Task<List<HandlingUnit>> GetHandlingUnitsInLocationAsync(Guid locationId, Guid? productTypeId = null, string[]? includes = null);
    Task<List<StockMovement>> GetStockHistoryAsync(InventoryFilter? filter = null);
    Task<StockBalance?> GetStockBalanceAsync(Guid productId);
    Task<List<ProductQuantity>> GetCurrentStockForProductsAndPackagingsAsync(List<Guid> productIds, InventoryFilter? filter = null);
    Task<Dictionary<Guid, decimal>> GetCurrentStockForProductsAsync(List<Guid> productIds, InventoryFilter? filter = null);
}
