/*
 * Declares listing, paged search, lookup by id or code, and saving of trade lots. Only SaveAsync
 * is offered for writes; no delete is declared.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ITradeLotService
{
    Task<List<TradeLot>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<TradeLot>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<TradeLot> FindByIdAsync(Guid id, string[]? includes = null);
    Task<TradeLot> FindByCodeAsync(string code, string[]? includes = null);
    Task<TradeLot> SaveAsync(TradeLot tradeLot);
}
