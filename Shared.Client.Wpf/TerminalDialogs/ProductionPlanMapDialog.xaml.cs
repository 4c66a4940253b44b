/*
 * Shows a production plan map view model and, on its RequestClose, closes with its hasResult flag
 * as the dialog result. The document passed along is not kept by this window.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class ProductionPlanMapDialog : TerminalDialog
{
    public ProductionPlanMapDialog(ProductionPlanMapViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += ViewModel_RequestClose;
    }

    private void ViewModel_RequestClose(bool hasResult, Document? result)
    {
        DialogResult = hasResult;
    }
}
