using System.ComponentModel;
using System.Windows;

namespace Shared.Client.Wpf.Dialogs;

/// <summary>
/// Runs <see cref="Operation"/> when shown, its progress on the bar. Closes with true and <see cref="OperationResult"/>
/// when it ends, with false when it is cancelled or fails.
/// </summary>
public partial class GenericProgressDialog : Window
{
    private bool _running;

    public CancellationTokenSource Cts { get; set; } = new();

    public required Func<IProgress<int>, CancellationToken, Task<object?>> Operation { get; set; }

    public object? OperationResult { get; private set; }

    public GenericProgressDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Runs once the content is rendered, so the bar is on screen before the work starts.
    /// </summary>
    private async void Window_ContentRendered(object sender, EventArgs e)
    {
        // Created on the UI thread, so progress reports are posted back to it.
        var progress = new Progress<int>(percent => progressBar.Value = percent);

        _running = true;
        bool success;
        try
        {
            OperationResult = await Operation(progress, Cts.Token);
            success = true;
        }
        catch
        {
            // Any exception, cancellation included, closes with false. OperationResult then stays
            // unset.
            success = false;
        }
        _running = false;

        DialogResult = success;
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // While the operation runs, closing is refused and turned into a cancel. The dialog closes
        // when Operation returns or throws.
        if (!_running)
            return;

        e.Cancel = true;
        Cts.Cancel();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Cts.Cancel();
    }
}
