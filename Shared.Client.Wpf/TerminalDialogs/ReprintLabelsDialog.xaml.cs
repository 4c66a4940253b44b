/*
 * Shows a reprint labels view model and closes with the view model's hasResult as the dialog
 * result when it asks to close.
 */
using Shared.Client.Interfaces;
using Shared.Client.ViewModels;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class ReprintLabelsDialog : TerminalDialog, IReprintLabelsDialog
{
    public ReprintLabelsDialog(ReprintLabelsViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
        viewModel.RequestClose += hasResult => DialogResult = hasResult;
    }
}
