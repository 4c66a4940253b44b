/*
 * Mutable holder of the client's server address, port and optional terminal identifier.
 */
using Shared.Client.Interfaces;

namespace Shared.Client.Settings;

public class ClientSettings : IClientSettings
{
    public string ServerAddress { get; set; } = string.Empty;

    public int ServerPort { get; set; }

    public Guid? TerminalId { get; set; }
}
