// Stand-in for the API server's hub (a host that is not here): IApiHub's names and parameters, only the methods that
// the print server's jobs call; the print requests go to the terminal's connection as SignalR client results.
using Microsoft.AspNetCore.SignalR;
using Shared.Common.Entities;
using Shared.Common.Network;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace ApiServer;

/// <summary>Each terminal's connection: the terminal is the connection's <c>terminalId</c> query value.</summary>
public class TerminalConnections
{
    private readonly ConcurrentDictionary<Guid, string> _connectionIds = new();

    public void Add(Guid terminalId, string connectionId) => _connectionIds[terminalId] = connectionId;

    public void Remove(Guid terminalId, string connectionId) => _connectionIds.TryRemove(KeyValuePair.Create(terminalId, connectionId));

    public string? Find(Guid terminalId) => _connectionIds.TryGetValue(terminalId, out var connectionId) ? connectionId : null;
}

public class ApiHub : Hub
{
    private readonly ApiStore _store;
    private readonly TerminalConnections _connections;
    private readonly ApplicationUpdate _applicationUpdate;
    private readonly ILogger<ApiHub> _logger;

    public ApiHub(ApiStore store, TerminalConnections connections, ApplicationUpdate applicationUpdate, ILogger<ApiHub> logger)
    {
        _applicationUpdate = applicationUpdate;
        _store = store;
        _connections = connections;
        _logger = logger;
    }

    private Guid? TerminalId =>
        Guid.TryParse(Context.GetHttpContext()?.Request.Query["terminalId"], out var terminalId) ? terminalId : null;

    public override async Task OnConnectedAsync()
    {
        if (TerminalId is not { } terminalId)
            return;

        _connections.Add(terminalId, Context.ConnectionId);
        _logger.LogInformation("Terminal {TerminalId} ligado", terminalId);
        if (_store.Terminals.FirstOrDefault(t => t.Id == terminalId) is { } terminal)
            await Clients.All.SendAsync("Terminal_Connected", terminal);
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        if (TerminalId is not { } terminalId)
            return;

        _connections.Remove(terminalId, Context.ConnectionId);
        _logger.LogInformation("Terminal {TerminalId} desligado", terminalId);
        if (_store.Terminals.FirstOrDefault(t => t.Id == terminalId) is { } terminal)
            await Clients.All.SendAsync("Terminal_Disconnected", terminal);
    }

    /// <summary>The stored document with all it holds: <paramref name="includes"/> is ignored.</summary>
    public Task<Document?> Document_FindByIdAsync(Guid documentId, string[]? includes) =>
        Task.FromResult(_store.Documents.FirstOrDefault(d => d.Id == documentId));

    public Task<ReportFile?> ReportFile_FindByIdAsync(string id, bool includeContent) =>
        Task.FromResult(_store.ReportFiles.FirstOrDefault(r => r.Id == id) is not { } report ? null : new ReportFile
        {
            Id = report.Id,
            Name = report.Name,
            ReportTypeId = report.ReportTypeId,
            LastModified = report.LastModified,
            Size = report.Size,
            Content = includeContent ? report.Content : null!,
        });

    public Task<bool> Terminal_PrintDocumentAsync(Guid terminalId, Guid documentId, string printer, string reportId, int numCopies) =>
        AskTerminalAsync(terminalId, nameof(Terminal_PrintDocumentAsync), (client, cancellationToken) =>
            client.InvokeAsync<bool>(nameof(Terminal_PrintDocumentAsync), documentId, printer, reportId, numCopies, cancellationToken));

    public Task<bool> Terminal_PrintPalletLabelsAsync(Guid terminalId, Guid documentId, string printer, string reportId, int numCopies, List<string>? handlingUnitIdentifiers) =>
        AskTerminalAsync(terminalId, nameof(Terminal_PrintPalletLabelsAsync), (client, cancellationToken) =>
            client.InvokeAsync<bool>(nameof(Terminal_PrintPalletLabelsAsync), documentId, printer, reportId, numCopies, handlingUnitIdentifiers, cancellationToken));

    /// <summary>The answer of the terminal's connection; false where it is not connected or does not answer.</summary>
    private async Task<bool> AskTerminalAsync(Guid terminalId, string method, Func<ISingleClientProxy, CancellationToken, Task<bool>> ask)
    {
        if (_connections.Find(terminalId) is not { } connectionId)
        {
            _logger.LogWarning("{Method}: terminal {TerminalId} não está ligado", method, terminalId);
            return false;
        }

        try
        {
            return await ask(Clients.Client(connectionId), Context.ConnectionAborted);
        }
        catch (Exception ex) when (!Context.ConnectionAborted.IsCancellationRequested)
        {
            _logger.LogWarning("{Method}: o terminal {TerminalId} não respondeu ({Message})", method, terminalId, ex.Message);
            return false;
        }
    }

    /// <summary>The application update file in base64 chunks, each with the progress and the file's SHA-256.</summary>
    public async IAsyncEnumerable<FileChunkResponse> Release_DownloadApplicationUpdate([EnumeratorCancellation] CancellationToken cancellationToken)
    {
        if (_applicationUpdate.FilePath is not { } path)
            throw new HubException("Sem atualização da aplicação");

        var checksum = Convert.ToHexString(SHA256.HashData(await File.ReadAllBytesAsync(path, cancellationToken)));
        await using var file = File.OpenRead(path);
        var buffer = new byte[64 * 1024];
        long processed = 0;
        bool isFirst = true;
        do
        {
            int read = await file.ReadAsync(buffer, cancellationToken);
            processed += read;
            yield return new FileChunkResponse
            {
                IsFirst = isFirst,
                IsLast = processed == file.Length,
                FileName = Path.GetFileName(path),
                TotalBytes = file.Length,
                ProcessedBytes = processed,
                EncodedChunk = Convert.ToBase64String(buffer, 0, read),
                Checksum = checksum,
            };
            isFirst = false;
        }
        while (processed < file.Length);
    }
}
