/*
 * Declares one call that lists all terminal types, optionally including deleted ones.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ITerminalTypeService
{
    Task<List<TerminalType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
