/*
 * Tests DocumentSynchronizer.TrySyncDocument, which reads a document through IDocumentService and
 * sends it through the hub's Document_SyncManyAsync, returning whether that worked. A small
 * ApiClient stands in for IApiClient so each test sets the connection state and the hub. The fakes
 * record the include paths of the read and the list that was sent.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Tests.Common;

namespace Shared.Tests.Client;

public class DocumentSynchronizerTests
{
    private static readonly Document Document = new() { Id = Guid.NewGuid(), Number = 7 };

    [Fact]
    public async Task TrySyncDocument_SendsTheLocalDocumentWithItsAllocations()
    {
        string[]? readIncludes = null;
        List<Document>? sent = null;
        var documentService = Fake<IDocumentService>.With(("FindByIdAsync", a =>
        {
            readIncludes = (string[]?)a[1];
            // Only the shared document's id finds it; any other id gives null.
            return Task.FromResult<Document?>(a[0] is Guid id && id == Document.Id ? Document : null);
        }));
        // The assignment keeps the sent list and also returns it as the hub's result.
        var hub = Fake<IApiHub>.With(("Document_SyncManyAsync", a => Task.FromResult(sent = (List<Document>)a[0]!)));

        var synced = await new DocumentSynchronizer(new ApiClient(true, hub), documentService, NullLogger<DocumentSynchronizer>.Instance)
            .TrySyncDocument(Document.Id!.Value);

        Assert.True(synced);
        // The document sent is the same instance that was read, and it is the only element of the
        // list.
        Assert.Same(Document, Assert.Single(sent!));
        Assert.Contains(nameof(Document.PackagingMaterialAllocations), readIncludes!);
        Assert.Contains(nameof(Document.DocumentLines), readIncludes!);
    }

    [Fact]
    public async Task TrySyncDocument_ReturnsFalse_WhenNotConnectedOrTheServerFails()
    {
        var documentService = Fake<IDocumentService>.With(("FindByIdAsync", _ => Task.FromResult<Document?>(Document)));
        var failingHub = Fake<IApiHub>.With(("Document_SyncManyAsync", _ => Task.FromException<List<Document>>(new InvalidOperationException("falhou"))));
        // A hub with no members, so any call on it throws NotImplementedException.
        var unusedHub = Fake<IApiHub>.With();

        Assert.False(await new DocumentSynchronizer(new ApiClient(false, unusedHub), documentService, NullLogger<DocumentSynchronizer>.Instance).TrySyncDocument(Document.Id!.Value));
        // The hub call faults with InvalidOperationException, and TrySyncDocument reports false
        // instead of throwing.
        Assert.False(await new DocumentSynchronizer(new ApiClient(true, failingHub), documentService, NullLogger<DocumentSynchronizer>.Instance).TrySyncDocument(Document.Id!.Value));
    }

    /// <summary>
    /// IsConnected and Hub come straight from the constructor arguments.
    /// </summary>
    private class ApiClient(bool isConnected, IApiHub hub) : IApiClient
    {
        public bool IsConnected => isConnected;

        public IApiHub Hub => hub;

        public IAsyncEnumerable<T> StreamAsync<T>(string methodName, CancellationToken cancellationToken, params object?[] args) =>
            throw new NotImplementedException();
    }
}
