using Shared.Interfaces;

namespace Shared.Client.Interfaces;

/// <summary>
/// The connection to the API server: its hub, and whether it is connected now.
/// </summary>
public interface IApiClient
{
    bool IsConnected { get; }

    IApiHub Hub { get; }
}
