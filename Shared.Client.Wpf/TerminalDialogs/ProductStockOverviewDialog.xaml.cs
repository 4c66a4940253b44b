using Shared.Client.Wpf.ViewModels;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Dialog window for viewing aggregated stock levels
/// </summary>
public partial class ProductStockOverviewDialog : TerminalDialog
{
    public AggregatedStockLevel Result { get; set; }

    public ProductStockOverviewDialog(ProductStockOverviewViewModel viewModel)
    {
        InitializeComponent();
        // The view model is bound only after the XAML is built.
        DataContext = viewModel;

        // Subscribe to RequestClose event to properly close dialog
        viewModel.RequestClose += ViewModel_RequestClose;
        // The view model is disposed when the window closes, whatever the result.
        Closed += (_, _) => viewModel.Dispose();
    }

    private void ViewModel_RequestClose(bool hasResult, AggregatedStockLevel result)
    {
        Result = result;
        DialogResult = hasResult;
    }
}
