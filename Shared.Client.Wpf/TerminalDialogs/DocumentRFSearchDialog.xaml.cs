/*
 * Searches documents, optionally limited to one supplier, and returns the selected document. The
 * view model raises RequestClose with a flag and a document. The document is kept in Result and
 * the flag becomes DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using EntitySupplier = Shared.Common.Entities.Supplier;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Interaction logic for DocumentRFSearchDialog.xaml
/// </summary>
public partial class DocumentRFSearchDialog : TerminalDialog
{
    public Document? Result = null;

    public DocumentRFSearchDialog(EntitySupplier? supplier = null)
    {
        InitializeComponent();

        var viewModel = new DocumentRFSearchViewModel(supplier);
        DataContext = viewModel;
        viewModel.RequestClose += (hasResult, result) => ViewModel_RequestClose(hasResult, result);

    }

    private void ViewModel_RequestClose(bool hasResult, Document? result)
    {
        // Result is assigned first, so it is already set when assigning DialogResult ends the
        // dialog.
        Result = result;
        DialogResult = hasResult;
    }

}
