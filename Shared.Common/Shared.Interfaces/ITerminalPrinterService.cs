/*
 * Declares listing of terminal printers and syncing a terminal's printers from a list of strings.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface ITerminalPrinterService
{
    Task<List<TerminalPrinter>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<TerminalPrinter>> SyncAllAsync(Guid terminalId, List<string> printers);
}
