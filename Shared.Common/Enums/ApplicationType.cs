namespace Shared.Common.Enums;

/// <summary>
/// Identifies which application type is running, used to configure Avalonia UI modules.
/// </summary>
public enum ApplicationType
{
    /// <summary>
    /// Backoffice desktop application with full feature set.
    /// </summary>
    Backoffice,

    /// <summary>
    /// Barn Entry kiosk application with touch-optimized UI.
    /// </summary>
    BarnEntry,

    /// <summary>
    /// Print Server system tray application.
    /// </summary>
    PrintServer,

    /// <summary>
    /// Server-side console host (no Avalonia UI).
    /// </summary>
    Server
}
