namespace Shared.Common.Common;

/// <summary>
/// Progress information for determinate/indeterminate progress bars.
/// </summary>
public class ProgressReport
{
    /// <summary>
    /// Status message (e.g., "Downloading dependencies: 15/25 (60%)")
    /// </summary>
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Progress percentage (0-100). Ignored if IsIndeterminate is true.
    /// </summary>
    public int Percentage { get; set; }

    /// <summary>
    /// True for indeterminate progress (no percentage).
    /// </summary>
    public bool IsIndeterminate { get; set; }

    /// <summary>
    /// Current step number (for N/N/N display).
    /// </summary>
    public int? CurrentStep { get; set; }

    /// <summary>
    /// Total steps (for N/N/N display).
    /// </summary>
    public int? TotalSteps { get; set; }
}
