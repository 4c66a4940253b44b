/*
 * Declares data operations for egg graders: lookup by id or code, listing, paging, change tracking
 * and persistence. One default method resolves free text through the two lookups.
 */
using Shared.Common;
using Shared.Common.Entities;

namespace Shared.Interfaces
{
    public interface IEggGraderService
    {
        Task<EggGrader?> FindByIdAsync(Guid id, string[]? includes = null);
        Task<EggGrader?> FindByCodeAsync(string code, string[]? includes = null);
        Task<List<EggGrader>> GetAllAsync(
            string[]? includes = null,
            bool includeDeleted = false);
        Task<PaginatedResult<EggGrader>> GetPaginatedAsync(
            int pageNumber,
            int pageSize,
            string? search = null,
            string[]? includes = null);
        Task<List<EggGrader>> GetUpdatedSinceAsync(
            DateTime dateTime,
            string[]? includes = null,
            bool includeDeleted = false);
        Task<EggGrader> AddAsync(EggGrader eggGrader);
        Task<EggGrader> UpdateAsync(EggGrader eggGrader);
        Task<EggGrader> SaveAsync(EggGrader eggGrader);
        Task<bool> DeleteAsync(EggGrader eggGrader);

        /// <summary>
        /// Tries the id lookup only when the text parses as a Guid. It falls back to the code
        /// lookup when that finds nothing, so a code shaped like a Guid still resolves; returns
        /// null when both miss.
        /// </summary>
        public async Task<EggGrader?> FindEggGraderByIdOrCode(string idOrCode)
        {
            var isGuid = Guid.TryParse(idOrCode, out var id);

            EggGrader? eggGrader = null;

            if (isGuid)
            {
                // No includes are passed, so related data is left to the implementation's default.
                eggGrader = await FindByIdAsync(id);
            }

            if (eggGrader is null)
            {
                eggGrader = await FindByCodeAsync(idOrCode);
            }

            return eggGrader;
        }
    }
}
