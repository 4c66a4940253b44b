/*
 * Hub contract for username-and-password login, which yields a string, and for listing terminals.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IAuthHub {
		Task<string> Login(string username, string password);

		Task<List<Terminal>> Terminal_GetAllAsync(string[]? includes = null);
}
