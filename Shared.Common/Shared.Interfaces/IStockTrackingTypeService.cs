/*
 * Declares lookup of one stock tracking type by id and listing of all of them.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IStockTrackingTypeService
{
    Task<StockTrackingType> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<StockTrackingType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
