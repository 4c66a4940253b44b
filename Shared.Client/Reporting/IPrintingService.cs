using Shared.Common.Entities;

namespace Reporting.Interfaces;

/// <summary>
/// The report renderer and the printers of this machine.
/// </summary>
public interface IPrintingService
{
    List<string> GetPrinters();

    /// <summary>Renders <paramref name="reportFile"/> with <paramref name="data"/> and prints it on <paramref name="printer"/>.</summary>
    Task PrintAsync(string printer, ReportFile reportFile, object data, int numCopies);
}
