/*
 * Downloads an application update from the release service while a progress dialog is shown, and
 * returns the downloaded result string or null. The current method runs the download inside a
 * modal GenericProgressDialog and reads its OperationResult afterwards. The older variant drives a
 * modeless ProgressDialog itself, passes progress to it on its dispatcher, and shows a message
 * when the download is cancelled.
 */
using Shared.Client.Services;
using Shared.Client.Wpf.Dialogs;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;

namespace Shared.Client.Wpf.Helper;
public class DownloadApplicationUpdateHelper
{
    private readonly IMessageDialogService _messageDialogService;
    private readonly ApiReleaseService _releaseService;

    public DownloadApplicationUpdateHelper(ApiReleaseService releaseService)
    {
        // The message dialog service comes from the service locator rather than the constructor,
        // and only the older method uses it.
        _messageDialogService = DI.Infrastructure.ServiceLocator.GetRequiredService<IMessageDialogService>();
        _releaseService = releaseService;
    }

    public async Task<string?> DownloadApplicationUpdateAsync()
    {
        var cts = new CancellationTokenSource();

        var dialog = new GenericProgressDialog
        {
            Cts = cts,
            Operation = async (progress, token) =>
            {
                return await _releaseService.DownloadApplicationUpdate(progress, token);
            }
        };

        var result = dialog.ShowDialog();

        // A false or null dialog result, or an operation result that is not a string, yields null.
        if (result == true && dialog.OperationResult is string value)
            return value;

        await Task.CompletedTask;

        return null;
    }
    public async Task<string?> DownloadApplicationUpdateAsyncOld()
    {
        var cts = new CancellationTokenSource();

        var progressDialog = new ProgressDialog { Cts = cts };

        var progress = new Progress<int>(percent =>
        {
            // Dispatcher.Invoke runs the update on the dialog's UI thread, whichever thread raises
            // the progress callback.
            progressDialog.Dispatcher.Invoke(() => progressDialog.ReportProgress(percent));
        });

        progressDialog.Show();

        try
        {
            return await _releaseService.DownloadApplicationUpdate(progress, cts.Token);
        }
        catch (OperationCanceledException)
        {
            progressDialog.Close();
            _messageDialogService.Show(
                "Operação cancelada pelo utilizador",
                "Operação cancelada",
                MessageDialogButton.OK,
                MessageDialogIcon.Information);
        }
        finally
        {
            progressDialog.Close();
        }

        return null;
    }
}
