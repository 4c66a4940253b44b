/*
 * Shows a production plan map detail view model and closes the window when the view model raises
 * RequestClose, without setting a dialog result.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class ProductionPlanMapDetailDialog : TerminalDialog
{
    public ProductionPlanMapDetailDialog(ProductionPlanMapDetailViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += ViewModel_RequestClose;
    }

    private void ViewModel_RequestClose()
    {
        Close();
    }
}
