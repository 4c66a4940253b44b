/*
 * Starts an API server on a loopback port the operating system picks, then builds a print server
 * host pointed at that server's hub, with two printers and a fresh temporary output folder.
 * Startup waits until the API server has announced the print server's own terminal back through
 * the print server's entity event store. Only after that does it open a separate hub connection
 * that tests use to call the API server. LogRecorder keeps every Error or Critical entry the print
 * server logs. Disposal runs in reverse order of startup and then deletes the output folder.
 */
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using PrintServer;
using Shared.Common.Entities;
using Shared.Events;

namespace Shared.Tests.PrintServer;

/// <summary>The API server stand-in and the print server's own classes on 127.0.0.1 (a free port), and a caller of the API server.</summary>
public sealed class PrintServerFixture : IAsyncLifetime
{
    public const string DocumentPrinter = "Impressora Documentos";
    public const string LabelPrinter = "Impressora Etiquetas";
    /// <summary>
    /// Tests pass this fixed id as the target terminal of print requests, and the startup wait
    /// matches announcements against it.
    /// </summary>
    public static readonly Guid PrintServerId = Guid.Parse("5f1d2c3b-7a8e-4c9d-b0e1-2f3a4b5c6d7e");
    public static readonly TimeSpan TestTimeout = TimeSpan.FromSeconds(10);

    private WebApplication _apiServer = null!;

    public ApiStore Seed { get; } = ApiStore.Load(ApiServerApp.DefaultSeedPath);
    /// <summary>
    /// Each fixture instance gets its own new temporary folder, which DisposeAsync deletes
    /// recursively.
    /// </summary>
    public string OutputFolder { get; } = Directory.CreateTempSubdirectory("print-jobs-").FullName;
    public string HubUrl { get; private set; } = string.Empty;
    public PrintServerHost PrintServer { get; private set; } = null!;
    public HubConnection Caller { get; private set; } = null!;
    public LogRecorder Logs { get; } = new();

    public async Task InitializeAsync()
    {
        // Port 0 makes the server bind any free port, so the real address is read from Urls only
        // after StartAsync has finished.
        _apiServer = ApiServerApp.Create(ApiServerApp.DefaultSeedPath, "http://127.0.0.1:0");
        await _apiServer.StartAsync();
        HubUrl = _apiServer.Urls.Single() + ApiServerApp.HubPath;

        PrintServer = new PrintServerHost(new PrintServerSettings
        {
            ApiServerUrl = HubUrl,
            TerminalId = PrintServerId,
            Printers = [DocumentPrinter, LabelPrinter],
            OutputFolder = OutputFolder,
        }, LoggerFactory.Create(b => b.AddProvider(Logs)));

        // The API server announces the print server once it knows the terminal's connection.
        var announced = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // The handler is registered before StartAsync so an announcement arriving during start is
        // not missed; TrySetResult tolerates repeated announcements.
        PrintServer.EntityEventStore.RegisterHandler<EntityChangedEvent<Terminal>>(e => { if (e.Entity.Id == PrintServerId) announced.TrySetResult(); });
        // One token bounds the print server start, the announcement wait and the caller's
        // connection together, ten seconds in total.
        using var timeout = new CancellationTokenSource(TestTimeout);
        await PrintServer.StartAsync(timeout.Token);
        await announced.Task.WaitAsync(timeout.Token);

        Caller = new HubConnectionBuilder().WithUrl(HubUrl).Build();
        await Caller.StartAsync(timeout.Token);
    }

    public async Task DisposeAsync()
    {
        // The caller is closed first and the API server last, the reverse of the order they were
        // started in.
        await Caller.DisposeAsync();
        await PrintServer.DisposeAsync();
        await _apiServer.DisposeAsync();
        Directory.Delete(OutputFolder, true);
    }
}

/// <summary>Keeps the errors that the print server logs.</summary>
public sealed class LogRecorder : ILoggerProvider, ILogger
{
    public List<(string Message, Exception? Exception)> Errors { get; } = [];

    public ILogger CreateLogger(string categoryName) => this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    /// <summary>
    /// Only Error and Critical pass; Log repeats this check because a caller may skip IsEnabled.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Error;
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // Entries may arrive from several threads, and tests lock the same list while reading it.
        if (IsEnabled(logLevel)) lock (Errors) Errors.Add((formatter(state, exception), exception));
    }
    public void Dispose() { }
}
