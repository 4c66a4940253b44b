/*
 * Declares storage and browsing of terminal templates: lookup by id, full and changed-since
 * listing, paged search, ordered first, last, next and previous navigation, and add, update, save
 * and delete. It offers no lookup by code.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ITerminalTemplateService
{
    Task<TerminalTemplate> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<TerminalTemplate>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<TerminalTemplate>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    /// <summary>
    /// Paged search takes a page number, page size and optional search text, and returns a
    /// PaginatedResult.
    /// </summary>
    Task<PaginatedResult<TerminalTemplate>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<TerminalTemplate> GetFirstAsync(List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);
    Task<TerminalTemplate> GetLastAsync(List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// Next and previous step from the template with currentId under the given ordering.
    /// </summary>
    Task<TerminalTemplate> GetNextAsync(Guid currentId, List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);
    Task<TerminalTemplate> GetPreviousAsync(Guid currentId, List<OrderCriterion<TerminalTemplate>>? orderCriteria = null, string[]? includes = null);
    Task<TerminalTemplate> AddAsync(TerminalTemplate terminalTemplate);
    Task<TerminalTemplate> UpdateAsync(TerminalTemplate terminalTemplate);
    Task<TerminalTemplate> SaveAsync(TerminalTemplate terminalTemplate);
    Task<bool> DeleteAsync(TerminalTemplate terminalTemplate);
}
