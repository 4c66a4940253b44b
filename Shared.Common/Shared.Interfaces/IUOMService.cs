/*
 * Declares storage and browsing of units of measure, with an optional UomFilter on listing, paged
 * search and every navigation call. It adds a lookup of the system base unit alongside the usual
 * add, update, save and delete.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

    public interface IUOMService
    {
        Task<UOM> FindByIdAsync(Guid uomId, string[]? includes = null);
        Task<List<UOM>> GetAllAsync(UomFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
        Task<List<UOM>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
        Task<PaginatedResult<UOM>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, UomFilter? filter = null, string[]? includes = null);
        /// <summary>
        /// Takes no id or code, so the implementation picks the system base unit by its own rule.
        /// </summary>
        Task<UOM> GetSystemBaseUnitAsync(string[]? includes = null);
        Task<UOM> GetFirstAsync(UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);
        Task<UOM> GetLastAsync(UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);
        /// <summary>
        /// The filter and ordering should match those given to first and last so that stepping
        /// stays within the same set.
        /// </summary>
        Task<UOM> GetNextAsync(Guid currentId, UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);
        Task<UOM> GetPreviousAsync(Guid currentId, UomFilter? filter = null, List<OrderCriterion<UOM>>? orderCriteria = null, string[]? includes = null);
        Task<UOM> AddAsync(UOM uom);
        Task<UOM> UpdateAsync(UOM uom);
        Task<UOM> SaveAsync(UOM uom);
        Task<bool> DeleteAsync(UOM uom);
    }
