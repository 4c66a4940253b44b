/*
 * Binds a terminal configuration view model as data context before loading the XAML; the cancel
 * handler only closes the window and sets no result.
 */
using Shared.Client.Wpf.ViewModels;

using System.Windows;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class TerminalConfigurationDialog : global::Shared.Wpf.Components.TerminalDialog
{
    public TerminalConfigurationDialog(TerminalConfigurationViewModel viewModel)
    {
        DataContext = viewModel;

        InitializeComponent();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
