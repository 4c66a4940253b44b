using Shared.Common.Entities;

namespace Shared.Interfaces
{
    /// <summary>
    /// Service that retrieves activity statuses from a canonical cache and the database.
    /// </summary>
    public interface IActivityStatusService
    {
        /// <summary>
        /// Returns all activity statuses, optionally including soft-deleted records.
        /// Uses the in-memory cache and updates it on a miss.
        /// </summary>
        /// <param name="includes">Navigation properties to include (if any).</param>
        /// <param name="includeDeleted">Whether to include soft-deleted records.</param>
        Task<List<ActivityStatus>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    }
}
