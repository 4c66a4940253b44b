/*
 * Declares read and write access to terminal states: lookup by id, full and changed-since listing,
 * and add, update and save. It declares no delete and no paging, unlike the terminal contract.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ITerminalStateService
{
    Task<TerminalState> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<TerminalState>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<TerminalState>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    /// <summary>
    /// All three writes return the stored TerminalState.
    /// </summary>
    Task<TerminalState> AddAsync(TerminalState terminalState);
    Task<TerminalState> UpdateAsync(TerminalState terminalState);
    Task<TerminalState> SaveAsync(TerminalState terminalState);
}
