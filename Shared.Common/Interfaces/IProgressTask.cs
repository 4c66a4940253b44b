using Shared.Common.Common;
using System;
using System.Threading.Tasks;

namespace Shared.Common.Interfaces;

/// <summary>
/// Represents a long-running task that can report progress and support cancellation.
/// </summary>
public interface IProgressTask
{
    /// <summary>
    /// Whether this task can be cancelled.
    /// </summary>
    bool SupportsCancellation { get; }

    /// <summary>
    /// Execute the task with progress reporting and cancellation support.
    /// </summary>
    /// <param name="progress">Progress reporter to report status updates</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>Task representing the async operation</returns>
    Task ExecuteAsync(IProgress<ProgressReport> progress, CancellationToken cancellationToken);
}
