/*
 * Read-only contract that lists egg grades, with a switch to include deleted ones.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IEggGradeService {
		Task<List<EggGrade>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
