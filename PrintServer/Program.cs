/*
 * Starts a console print server that connects to the API server as one terminal and stays
 * connected until Ctrl+C. PrintServerSettings.Load builds the settings from printserver.json in
 * the program folder and then from option pairs on the command line. PrintServerHost uses them to
 * build the pieces and link them. A SignalRApiClient for the URL and terminal id carries an
 * ApiHubClient, which passes print requests to a DocumentPrintingService and events to the shared
 * EntityEventStore. Main builds the host, calls StartAsync, then waits on the cancellation token.
 */
using Microsoft.Extensions.Logging;
using PrintServer.Hubs;
using Reporting;
using Shared.Client.ApiClients;
using Shared.Client.Services;
using Shared.Events;
using System.Text.Json;

namespace PrintServer;

/// <summary>The print server's settings: printserver.json beside the program, the command line (--Name value) over it.</summary>
public record PrintServerSettings
{
    public string ApiServerUrl { get; init; } = string.Empty;
    public Guid TerminalId { get; init; }
    public List<string> Printers { get; init; } = [];
    public string OutputFolder { get; init; } = "print-jobs";

    public static PrintServerSettings Load(string path, string[] args)
    {
        // With no file the defaults apply (output folder "print-jobs", no printers, empty URL).
        // System.Text.Json matches the file's keys to property names case-sensitively by default.
        var settings = File.Exists(path) ? JsonSerializer.Deserialize<PrintServerSettings>(File.ReadAllText(path))! : new PrintServerSettings();
        // Arguments are read as name/value pairs. A trailing name with no value is ignored,
        // because the loop needs i + 1 inside the array.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            // Leading dashes are stripped, so "--Printers" and "Printers" both match. A later pair
            // overrides an earlier one and the file. For example, --Printers "A, B,,C" gives ["A",
            // "B", "C"]. A TerminalId that is not a valid Guid makes Guid.Parse throw. Any other
            // name throws ArgumentException.
            settings = args[i].TrimStart('-') switch
            {
                nameof(ApiServerUrl) => settings with { ApiServerUrl = args[i + 1] },
                nameof(TerminalId) => settings with { TerminalId = Guid.Parse(args[i + 1]) },
                nameof(Printers) => settings with { Printers = [.. args[i + 1].Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)] },
                nameof(OutputFolder) => settings with { OutputFolder = args[i + 1] },
                _ => throw new ArgumentException($"Opção desconhecida: {args[i]}"),
            };
        }
        return settings;
    }
}

/// <summary>The print server: its classes joined, connected to the API server as its terminal.</summary>
public sealed class PrintServerHost : IAsyncDisposable
{
    private readonly SignalRApiClient _apiClient;

    /// <summary>
    /// A host built with the default empty ApiServerUrl throws here, because new Uri rejects an
    /// empty string.
    /// </summary>
    public PrintServerHost(PrintServerSettings settings, ILoggerFactory loggerFactory)
    {
        EntityEventStore = new EntityEventStore(loggerFactory.CreateLogger<EntityEventStore>());
        _apiClient = new SignalRApiClient(new Uri(settings.ApiServerUrl), settings.TerminalId, loggerFactory.CreateLogger<SignalRApiClient>());
        var documentPrintingService = new DocumentPrintingService(_apiClient, new PrintingService(settings.Printers, settings.OutputFolder));
        // The hub client is registered before StartAsync connects, so calls from the server have a
        // handler as soon as the link is up.
        _apiClient.RegisterHubClient(new ApiHubClient(documentPrintingService, EntityEventStore, loggerFactory.CreateLogger<ApiHubClient>()));
    }

    public EntityEventStore EntityEventStore { get; }

    public Task StartAsync(CancellationToken cancellationToken) => _apiClient.ConnectAsync(TimeSpan.FromSeconds(5), cancellationToken);

    public ValueTask DisposeAsync() => _apiClient.DisposeAsync();
}

public static class Program
{
    public static async Task Main(string[] args)
    {
        var settings = PrintServerSettings.Load(Path.Combine(AppContext.BaseDirectory, "printserver.json"), args);
        using var loggerFactory = LoggerFactory.Create(builder => builder.AddSimpleConsole(o => o.SingleLine = true));
        using var stop = new CancellationTokenSource();
        // Setting e.Cancel keeps Ctrl+C from killing the process, so the token is cancelled and
        // the host is disposed normally.
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };

        // Using declarations are disposed in reverse order, so the host is disposed before the
        // logger factory it logs through.
        await using var printServer = new PrintServerHost(settings, loggerFactory);
        try
        {
            await printServer.StartAsync(stop.Token);
            loggerFactory.CreateLogger("PrintServer").LogInformation("Servidor de impressão do terminal {TerminalId} ligado a {Url}", settings.TerminalId, settings.ApiServerUrl);
            // The wait only ends when the token is cancelled. Its OperationCanceledException, or
            // one thrown while connecting, is swallowed so Main returns normally.
            await Task.Delay(Timeout.Infinite, stop.Token);
        }
        catch (OperationCanceledException)
        {
        }
    }
}
