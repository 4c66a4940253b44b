/*
 * Declares asynchronous access to egg sizes: lookup by Guid, full and paged lists, navigation
 * through an ordered sequence, and a single save method. First, last, next and previous each take
 * the same optional order criteria. A caller stepping through records should pass the same list to
 * every call to keep one order.
 */
using System.Collections.Generic;
using Shared.Common;
using Shared.Common.Entities;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IEggSizeService {
	Task<EggSize?> FindByIdAsync(Guid eggSizeId, string[]? includes = null);
	Task<List<EggSize>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
	Task<PaginatedResult<EggSize>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<EggSize?> GetFirstAsync(List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);
    Task<EggSize?> GetLastAsync(List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// currentId anchors the step, and the nullable result allows for there being no record beyond
    /// it.
    /// </summary>
    Task<EggSize?> GetNextAsync(Guid currentId, List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);
    Task<EggSize?> GetPreviousAsync(Guid currentId, List<OrderCriterion<EggSize>>? orderCriteria = null, string[]? includes = null);
	Task<EggSize?> SaveAsync(EggSize eggSize);
}
