/*
 * Declares asynchronous access to handling units: lookup by Guid or label code, filtered and
 * change-based lists, the latest update time, and single or batch writes. GetLastUpdatedAtAsync
 * returns a nullable time. When it has a value, it can be passed to GetUpdatedSinceAsync with the
 * same filter to fetch later changes.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IHandlingUnitService {
    Task<HandlingUnit?> FindByIdAsync(Guid handlingUnitId, string[]? includes = null);
    Task<HandlingUnit?> FindByLabelCodeAsync(string labelCode, string[]? includes = null);
    Task<List<HandlingUnit>> GetAllAsync(HandlingUnitFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
    Task<DateTime?> GetLastUpdatedAtAsync(HandlingUnitFilter? filter = null, bool includeDeleted = false);
    Task<List<HandlingUnit>> GetByIdsAsync(IEnumerable<Guid> ids, string[]? includes = null);
    Task<List<HandlingUnit>> GetUpdatedSinceAsync(DateTime dateTime, HandlingUnitFilter? filter = null, string[]? includes = null, bool includeDeleted = false);

    Task<HandlingUnit> SaveAsync(HandlingUnit handlingUnit);

    Task<List<HandlingUnit>> SyncManyAsync(List<HandlingUnit> handlingUnits);
}
