/*
 * Declares one call that lists all terminal screens, optionally including deleted ones.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ITerminalScreenService
{
    Task<List<TerminalScreen>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
