using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

    /// <summary>
    /// Declares listing of unit-of-measure categories, either all of them or those changed since a
    /// given time.
    /// </summary>
    public interface IUOMCategoryService
    {
        Task<List<UOMCategory>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
        Task<List<UOMCategory>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    }
