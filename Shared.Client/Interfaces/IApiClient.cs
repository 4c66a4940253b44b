using Shared.Interfaces;

namespace Shared.Client.Interfaces;

/// <summary>
/// The connection to the API server: its hub, and whether it is connected now.
/// </summary>
public interface IApiClient
{
    bool IsConnected { get; }

    IApiHub Hub { get; }

    /// <summary>Streams the items of the hub method <paramref name="methodName"/>.</summary>
    IAsyncEnumerable<T> StreamAsync<T>(string methodName, CancellationToken cancellationToken, params object?[] args);
}
