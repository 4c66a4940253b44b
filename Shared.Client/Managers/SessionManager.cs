using Shared.Client.Enums;

namespace Shared.Client.Managers;

/// <summary>Who and where this session is: the terminal, the signed-in user and the program's mode.</summary>
public class SessionManager
{
    public Guid? TerminalId { get; set; }

    public Guid? UserId { get; set; }

    public ApplicationMode ApplicationMode { get; set; }
}
