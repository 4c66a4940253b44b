/*
 * Contract for a single Company record: read it, possibly getting null, and update it.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ICompanyService {
	Task<Company?> GetAsync();

	Task<Company> UpdateAsync(Company company);
}
