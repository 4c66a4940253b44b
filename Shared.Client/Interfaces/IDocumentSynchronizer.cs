namespace Shared.Client.Interfaces;

/// <summary>
/// Sends a document saved on this terminal to the API server.
/// </summary>
public interface IDocumentSynchronizer
{
    /// <returns>Whether the document reached the API server.</returns>
    Task<bool> TrySyncDocument(Guid documentId);
}
