/*
 * Declares storage and browsing of terminals: lookup by id or code, full, changed-since and
 * per-type listing, paged search, ordered first, last, next and previous navigation, and add,
 * update, save and delete. Every getter accepts an optional includes array.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ITerminalService
{
    Task<Terminal> FindByIdAsync(Guid id, string[]? includes = null);
    Task<Terminal> FindByCodeAsync(string code, string[]? includes = null);
    Task<List<Terminal>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<Terminal>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<Terminal>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    /// <summary>
    /// Filters by the terminal type's code string, not by an id, and returns every match as a list.
    /// </summary>
    Task<List<Terminal>> GetByTerminalTypeCodeAsync(string terminalTypeCode, string[]? includes = null);
    Task<Terminal> GetFirstAsync(List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);
    Task<Terminal> GetLastAsync(List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);
    Task<Terminal> GetNextAsync(Guid currentId, List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);
    Task<Terminal> GetPreviousAsync(Guid currentId, List<OrderCriterion<Terminal>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// Add, update and save each return the terminal as stored; delete returns a bool.
    /// </summary>
    Task<Terminal> AddAsync(Terminal terminal);
    Task<Terminal> UpdateAsync(Terminal terminal);
    Task<Terminal> SaveAsync(Terminal terminal);
    Task<bool> DeleteAsync(Terminal terminal);
}
