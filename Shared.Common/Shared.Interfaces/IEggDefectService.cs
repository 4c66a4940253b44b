/*
 * Read-only contract that lists egg defects, with a switch to include deleted ones.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IEggDefectService {
		Task<List<EggDefect>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
