/*
 * Runs an async operation behind a modal GenericProgressDialog that supplies progress and
 * cancellation. It returns the operation's result only when the dialog closes with true and that
 * result is a T, and returns null otherwise.
 */
using Shared.Client.Interfaces;
using Shared.Client.Wpf.Dialogs;

namespace Shared.Client.Wpf.Managers;

public class WpfProgressDialogManager<T> : IProgressDialogManager<T>
    where T : class?
{
    public T? Show(Func<IProgress<int>, CancellationToken, Task<T>> operation)
    {
        var cts = new CancellationTokenSource();

        var dialog = new GenericProgressDialog
        {
            Cts = cts,
            Operation = async (progress, token) => await operation(progress, token)
        };

        var result = dialog.ShowDialog();

        if (result == true && dialog.OperationResult is T value)
            return value;

        return null;
    }
}
