/*
 * Supplier picker window. It creates a search view model from the optional filter and the flag for
 * the pending-orders filter. When the view model closes, the window stores the chosen supplier in
 * Result and sets the dialog result.
 */
using EntitySupplier = Shared.Common.Entities.Supplier;
using FilterSupplier = Shared.Common.Filters.SupplierFilter;
using Shared.Wpf.Components;
using Shared.Client.Wpf.ViewModels;

namespace Shared.Client.Wpf.TerminalDialogs;


public partial class SupplierSearchDialog : TerminalDialog
{

    public EntitySupplier? Result = null;

    public SupplierSearchDialog(FilterSupplier? filter = null, bool showHasPendingOrdersFilter = false)
    {
        var viewModel = new SupplierSearchViewModel(filter, showHasPendingOrdersFilter);
        DataContext = viewModel;
        viewModel.RequestClose += (hasResult, result) => ViewModel_RequestClose(hasResult, result);
        // Disposing the view model on close removes its supplier-change handler from the event
        // store, so a closed dialog stops reloading.
        Closed += (_, _) => viewModel.Dispose();

        InitializeComponent();
    }

    private void ViewModel_RequestClose(bool hasResult, EntitySupplier? result)
    {
        Result = result;
        DialogResult = hasResult;
    }

}
