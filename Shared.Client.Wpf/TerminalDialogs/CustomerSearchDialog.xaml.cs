/*
 * Runs a customer search as a modal dialog. A CustomerSearchViewModel built from the optional
 * filter, includes and pending-orders flag becomes the DataContext before the XAML loads. Its
 * RequestClose event copies the chosen customer into Result and sets DialogResult.
 */
using EntityCustomer = Shared.Common.Entities.Customer;
using FilterCustomer = Shared.Common.Filters.CustomerFilter;
using Shared.Wpf.Components;
using Shared.Client.Wpf.ViewModels;

namespace Shared.Client.Wpf.TerminalDialogs;


public partial class CustomerSearchDialog : TerminalDialog
{

    public EntityCustomer? Result = null;

    public CustomerSearchDialog(FilterCustomer? filter = null, string[]? includes = null, bool showHasPendingOrdersFilter = false)
    {
        var viewModel = new CustomerSearchViewModel(filter, includes, showHasPendingOrdersFilter);
        DataContext = viewModel;
        viewModel.RequestClose += (hasResult, result) => ViewModel_RequestClose(hasResult, result);
        // Disposes the view model once the window has closed, whichever path closed it.
        Closed += (_, _) => viewModel.Dispose();

        InitializeComponent();
    }

    private void ViewModel_RequestClose(bool hasResult, EntityCustomer? result)
    {
        Result = result;
        DialogResult = hasResult;
    }

}
