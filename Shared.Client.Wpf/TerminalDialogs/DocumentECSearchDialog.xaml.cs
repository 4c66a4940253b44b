/*
 * Searches documents, optionally narrowed to one customer, and hands the pick back to the caller.
 * The view model's RequestClose supplies a flag and a document, which are stored in DialogResult
 * and Result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using Shared.Wpf.Components;
using EntityCustomer = Shared.Common.Entities.Customer;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class DocumentECSearchDialog : TerminalDialog
{
    public Document? Result = null;

    public DocumentECSearchDialog(EntityCustomer? customer = null)
    {
        InitializeComponent();

        var viewModel = new DocumentECSearchViewModel(customer);
        DataContext = viewModel;
        viewModel.RequestClose += (hasResult, result) => ViewModel_RequestClose(hasResult, result);
    }

    private void ViewModel_RequestClose(bool hasResult, Document? result)
    {
        // Result is set before DialogResult so the caller finds it filled in once the dialog ends.
        Result = result;
        DialogResult = hasResult;
    }

}
