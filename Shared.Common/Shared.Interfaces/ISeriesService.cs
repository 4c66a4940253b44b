/*
 * Declares storage and browsing of Series records: lookup by id or code, full and changed-since
 * listing, paged search, and first, last, next and previous navigation under an optional ordering.
 * Writes come as separate add, update and save calls, and delete reports success as a bool.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface ISeriesService
{
    Task<Series> FindByIdAsync(Guid seriesId, string[]? includes = null);
    Task<Series> FindByCodeAsync(string code, string[]? includes = null);
    Task<List<Series>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    /// <summary>
    /// Returns records changed since the given time; includeDeleted decides whether deleted ones
    /// are requested too.
    /// </summary>
    Task<List<Series>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<Series>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<Series> GetFirstAsync(List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);
    Task<Series> GetLastAsync(List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// Next and previous step from the record with currentId, so passing the same orderCriteria as
    /// for first and last keeps the sequence consistent.
    /// </summary>
    Task<Series> GetNextAsync(Guid currentId, List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);
    Task<Series> GetPreviousAsync(Guid currentId, List<OrderCriterion<Series>>? orderCriteria = null, string[]? includes = null);
    Task<Series> AddAsync(Series series);
    Task<Series> UpdateAsync(Series series);
    /// <summary>
    /// Declared beside AddAsync and UpdateAsync, and like them returns the stored Series.
    /// </summary>
    Task<Series> SaveAsync(Series series);
    Task<bool> DeleteAsync(Series series);
}
