using System.Windows;

namespace Shared.Client.Wpf.Dialogs;

/// <summary>Shows the progress of work that runs elsewhere; Cancel cancels <see cref="Cts"/>.</summary>
public partial class ProgressDialog : Window
{
    public CancellationTokenSource Cts { get; set; } = new();

    public ProgressDialog()
    {
        InitializeComponent();
    }

    public void ReportProgress(int percent)
    {
        // Sets the control directly, so it must be called on the UI thread.
        progressBar.Value = percent;
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        // Only signals the token. Closing is left to whoever runs the work.
        Cts.Cancel();
    }
}
