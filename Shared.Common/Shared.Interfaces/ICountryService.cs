/*
 * Read-only contract for countries: list them all, or find one by its iso2 code, possibly getting
 * null.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ICountryService {
	Task<List<Country>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
	Task<Country?> FindByIso2Async(string iso2, string[]? includes = null);
}
