/*
 * Lists the two modes the program can run in, held by the session manager.
 */
namespace Shared.Client.Enums;

public enum ApplicationMode
{
    Terminal,
    Masterdata,
}
