/*
 * Declares asynchronous access to lots: lookup by one or many Guids, filtered and change-based
 * lists, paged search, a single save and a batch sync. GetAllAsync has no includeDeleted flag,
 * while the change-based read and GetLastUpdatedAtAsync do.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;


namespace Shared.Interfaces;

public interface ILotService {
    Task<Lot?> FindByIdAsync(Guid id, string[]? includes = null);

    Task<List<Lot>> GetByIdsAsync(IEnumerable<Guid> ids, string[]? includes = null);

    Task<List<Lot>> GetAllAsync(LotFilter? filter = null, string[]? includes = null);
    Task<DateTime?> GetLastUpdatedAtAsync(LotFilter? filter = null, bool includeDeleted = false);
    Task<List<Lot>> GetUpdatedSinceAsync(DateTime dateTime, LotFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

    Task<PaginatedResult<Lot>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<Lot> SaveAsync(Lot lot);
    Task<List<Lot>> SyncManyAsync(List<Lot> lots);
}
