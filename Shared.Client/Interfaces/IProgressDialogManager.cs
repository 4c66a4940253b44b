namespace Shared.Client.Interfaces;

/// <summary>Runs an operation behind a progress dialog that can cancel it; null when it was cancelled or failed.</summary>
public interface IProgressDialogManager<T>
    where T : class?
{
    T? Show(Func<IProgress<int>, CancellationToken, Task<T>> operation);
}
