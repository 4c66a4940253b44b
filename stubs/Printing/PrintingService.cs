// Stand-in for the report renderer and the printers (hosts that are not here): the printers are the names in its
// settings, and a print job is a JSON file in the output folder with the printer, the report, the copies and the data.
using Reporting.Interfaces;
using Shared.Common.Entities;
using System.Text.Json;

namespace Reporting;

public class PrintingService : IPrintingService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly List<string> _printers;
    private readonly string _outputFolder;

    public PrintingService(IEnumerable<string> printers, string outputFolder)
    {
        _printers = [.. printers];
        _outputFolder = outputFolder;
    }

    public List<string> GetPrinters() => [.. _printers];

    public async Task PrintAsync(string printer, ReportFile reportFile, object data, int numCopies)
    {
        if (!_printers.Contains(printer))
            throw new ArgumentException($"Impressora desconhecida: {printer}");
        if (numCopies < 1)
            throw new ArgumentOutOfRangeException(nameof(numCopies), "Número de cópias inválido");

        Directory.CreateDirectory(_outputFolder);
        var job = new { Printer = printer, Report = reportFile.Name, ReportId = reportFile.Id, NumCopies = numCopies, Data = data };
        var path = Path.Combine(_outputFolder, $"{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json");
        await File.WriteAllTextAsync(path, JsonSerializer.Serialize(job, JsonOptions));
    }
}
