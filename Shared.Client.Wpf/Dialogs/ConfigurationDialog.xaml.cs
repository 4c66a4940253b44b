/*
 * Shows the configuration view model in a modal window; the view model closes it through its
 * RequestClose callback, which stores the settings in Result and sets DialogResult.
 */
using Shared.Client.Interfaces;
using Shared.Client.ViewModels;

using System.Windows;
using System.Windows.Input;

namespace Shared.Client.Wpf.Dialogs;
public partial class ConfigurationDialog : Window
{
    public IClientSettings? Result;

    public ConfigurationDialog(ConfigurationViewModel viewModel)
    {
        DataContext = viewModel;

        viewModel.RequestClose = ConfigurationViewModel_RequestClose;

        InitializeComponent();
    }

    private void PortTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Marking the input handled drops it, so only typed text that int.TryParse accepts, such
        // as digits, reaches the port box.
        e.Handled = !IsTextNumeric(e.Text);
    }

    private static bool IsTextNumeric(string text)
    {
        return int.TryParse(text, out _);
    }

    private void ConfigurationViewModel_RequestClose(bool hasResult, IClientSettings? result)
    {
        Result = result;
        DialogResult = hasResult;
    }
}
