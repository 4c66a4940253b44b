/*
 * Builds a production product detail view model from the grader, supply channels, active lanes,
 * excluded product ids and the run product model. When that view model asks to close, the dialog
 * stores its result and start flag for the caller.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class ProductionProductDetailDialog : TerminalDialog
{
    public ProductionRunProductModel? Result;
    public bool Start;
    private readonly ProductionProductDetailViewModel _viewModel;

    public ProductionProductDetailDialog(EggGrader eggGrader,
                                         IReadOnlyList<SupplyChannel> supplyChannels,
                                         List<int> activeLanes,
                                         List<Guid> excludedProductIds,
                                         ProductionRunProductModel productionRunProductModel)
    {
        InitializeComponent();
        _viewModel = new(eggGrader, supplyChannels, activeLanes, excludedProductIds, productionRunProductModel);
        DataContext = _viewModel;
        _viewModel.RequestClose += ViewModel_RequestClose;
    }

    private void ViewModel_RequestClose(bool hasResult, ProductionRunProductModel? result, bool start)
    {
        // Result and Start are assigned before DialogResult, because setting DialogResult closes
        // the window and the caller reads these fields after ShowDialog returns.
        Result = result;
        Start = start;
        DialogResult = hasResult;
    }
}
