using Shared.Wpf.Interfaces;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Shared.Wpf.Components;

/// <summary>
/// The terminals' dialog window: centred on the program's main window, and the text that a scanner types outside an
/// input field goes, code by code (ended by Enter), to a view model that is an <see cref="ITextInputHandler"/>.
/// </summary>
public class TerminalDialog : Window
{
    private readonly StringBuilder _scannedText = new();

    public TerminalDialog()
    {
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // A window cannot own itself, and WPF refuses an owner that has not been shown yet.
        if (Application.Current?.MainWindow is { IsLoaded: true } mainWindow && mainWindow != this)
            Owner = mainWindow;
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
        base.OnPreviewTextInput(e);
        // Text typed into a focused text box stays there. The scanner's closing Enter arrives as
        // "\r" and is not buffered.
        if (DataContext is ITextInputHandler && Keyboard.FocusedElement is not TextBoxBase && e.Text != "\r")
            _scannedText.Append(e.Text);
    }

    protected override async void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        // An Enter with nothing buffered is left unhandled, so the focused control still receives
        // it.
        if (e.Key != Key.Enter || _scannedText.Length == 0 || DataContext is not ITextInputHandler handler)
            return;

        var text = _scannedText.ToString();
        // The buffer is cleared before the await, so input that arrives while the handler runs
        // starts a new code.
        _scannedText.Clear();
        e.Handled = true;
        await handler.HandleTextInputAsync(text);
    }
}
