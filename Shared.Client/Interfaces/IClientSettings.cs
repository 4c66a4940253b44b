namespace Shared.Client.Interfaces;

/// <summary>What a terminal program needs to reach the API server and say which terminal it is.</summary>
public interface IClientSettings
{
    string ServerAddress { get; set; }

    int ServerPort { get; set; }

    Guid? TerminalId { get; set; }
}
