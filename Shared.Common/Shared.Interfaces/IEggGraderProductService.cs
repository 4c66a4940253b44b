/*
 * Contract for products tied to egg graders: list all, list those for one grader id, and save one,
 * getting back the saved entity.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IEggGraderProductService {
	Task<List<EggGraderProduct>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);

	Task<List<EggGraderProduct>> GetByEggGraderIdAsync(Guid eggGraderId, string[]? includes = null);

	Task<EggGraderProduct> SaveAsync(EggGraderProduct eggGraderProduct);
}
