/*
 * Each test calls an API server hub method through the fixture's caller and checks the boolean
 * reply together with the JSON print job files that appeared in the output folder during the call.
 * All tests share one fixture, so job files from earlier tests stay in the folder, and AskAsync
 * counts only new ones. Expected values come from the same seed file the API server loads. One
 * test instead connects a second terminal and waits for its event to reach a handler in the print
 * server's event store.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Shared.Common.Entities;
using Shared.Events;
using System.Text.Json;
using static Shared.Tests.PrintServer.PrintServerFixture;

namespace Shared.Tests.PrintServer;

/// <summary>The API server asks the print server to print, and its entity events reach the event store's handlers.</summary>
public class PrintServerTests(PrintServerFixture fixture) : IClassFixture<PrintServerFixture>
{
    /// <summary>
    /// The tests assume this document has at least two lines and at least two distinct destination
    /// handling units.
    /// </summary>
    private Document Document => fixture.Seed.Documents[0];

    /// <summary>
    /// Distinct keeps first occurrences in line-then-allocation order, and the tests compare this
    /// list against job data in that order.
    /// </summary>
    private List<string> HandlingUnitIds => [.. Document.DocumentLines
        .SelectMany(l => l.DocumentLineAllocations)
        .Select(a => a.DestinationHandlingUnit.HandlingUnitIdentifier)
        .Distinct()];

    /// <summary>The API server's answer to the caller, and the print jobs written meanwhile.</summary>
    private async Task<(bool Answer, List<JsonElement> Jobs)> AskAsync(string method, params object?[] args)
    {
        // The snapshot excludes files from earlier tests; a job only counts if its file exists by
        // the time the reply arrives.
        var before = Directory.GetFiles(fixture.OutputFolder).ToHashSet();
        // The reply is read as a boolean and bounded by the shared ten-second timeout.
        var answer = await fixture.Caller.InvokeCoreAsync<bool>(method, args).WaitAsync(TestTimeout);
        var jobs = Directory.GetFiles(fixture.OutputFolder).Where(f => !before.Contains(f))
            .Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).ToList();
        return (answer, jobs);
    }

    /// <summary>
    /// Expects an array of objects, each with a string HandlingUnitIdentifier property.
    /// </summary>
    private static List<string> Identifiers(JsonElement handlingUnits) =>
        [.. handlingUnits.EnumerateArray().Select(h => h.GetProperty("HandlingUnitIdentifier").GetString()!)];

    [Fact]
    public async Task PrintsDocumentWhenApiServerAsks()
    {
        // Asks for two copies, so the job's NumCopies must read 2; the second line's product name
        // is checked to confirm that line data reaches the job.
        var (answer, jobs) = await AskAsync("Terminal_PrintDocumentAsync", PrintServerId, Document.Id, DocumentPrinter, "GuiaRemessa", 2);

        Assert.True(answer);
        var job = Assert.Single(jobs);
        Assert.Equal(DocumentPrinter, job.GetProperty("Printer").GetString());
        Assert.Equal(2, job.GetProperty("NumCopies").GetInt32());
        var data = job.GetProperty("Data");
        Assert.Equal(Document.Number, data.GetProperty("Number").GetInt32());
        Assert.Equal(Document.DocumentLines[1].Product.Name, data.GetProperty("DocumentLines")[1].GetProperty("Product").GetProperty("Name").GetString());
        Assert.Equal(HandlingUnitIds, Identifiers(data.GetProperty("HandlingUnits")));
    }

    [Fact]
    public async Task PrintsPalletLabelsOfAllOrOfListedHandlingUnits()
    {
        // A null list asks for labels for every handling unit, while the second call lists only
        // the second identifier.
        var (allAnswer, allJobs) = await AskAsync("Terminal_PrintPalletLabelsAsync", PrintServerId, Document.Id, LabelPrinter, "EtiquetaPalete", 1, null);
        var (listedAnswer, listedJobs) = await AskAsync("Terminal_PrintPalletLabelsAsync", PrintServerId, Document.Id, LabelPrinter, "EtiquetaPalete", 1, new List<string> { HandlingUnitIds[1] });

        Assert.True(allAnswer);
        Assert.Equal(HandlingUnitIds, Identifiers(Assert.Single(allJobs).GetProperty("Data")));
        Assert.True(listedAnswer);
        Assert.Equal([HandlingUnitIds[1]], Identifiers(Assert.Single(listedJobs).GetProperty("Data")));
    }

    [Fact]
    public async Task TerminalConnectedReachesEventStoreHandler()
    {
        // Needs a seeded terminal other than the print server itself, so the seed must hold at
        // least two terminals.
        var terminal = fixture.Seed.Terminals.First(t => t.Id != PrintServerId);
        var received = new TaskCompletionSource<Terminal>(TaskCreationOptions.RunContinuationsAsynchronously);
        fixture.PrintServer.EntityEventStore.RegisterHandler<EntityChangedEvent<Terminal>>(e => { if (e.Entity.Id == terminal.Id) received.TrySetResult(e.Entity); });

        // The terminalId query value identifies this connection as that terminal, which leads the
        // API server to send a terminal change event to the print server.
        await using var terminalConnection = new HubConnectionBuilder().WithUrl($"{fixture.HubUrl}?terminalId={terminal.Id}").Build();
        await terminalConnection.StartAsync().WaitAsync(TestTimeout);

        Assert.Equal(terminal.Name, (await received.Task.WaitAsync(TestTimeout)).Name);
    }

    [Fact]
    public async Task UnknownDocumentAnswersFalseIsLoggedAndPrintsNothing()
    {
        var unknownId = Guid.NewGuid();
        // A fresh Guid is not in the seed, so the lookup fails and the logged exception message
        // must contain this id.
        var (answer, jobs) = await AskAsync("Terminal_PrintDocumentAsync", PrintServerId, unknownId, DocumentPrinter, "GuiaRemessa", 1);

        Assert.False(answer);
        Assert.Empty(jobs);
        // The recorder locks the same list while adding entries.
        lock (fixture.Logs.Errors)
            Assert.Contains(fixture.Logs.Errors, e => e.Exception?.Message.Contains(unknownId.ToString()) == true);
    }

    [Fact]
    public async Task UnconnectedTerminalAnswersFalse()
    {
        // A random terminal id has no connection on the hub, so nothing is printed and the reply
        // is false.
        var (answer, jobs) = await AskAsync("Terminal_PrintDocumentAsync", Guid.NewGuid(), Document.Id, DocumentPrinter, "GuiaRemessa", 1);

        Assert.False(answer);
        Assert.Empty(jobs);
    }
}
