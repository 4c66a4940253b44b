/*
 * Edits or views a single document line for allocation, using the same view model type and
 * constructor arguments as the line detail dialog. The document, the line, optional handling units
 * and a view-only flag go to the view model. The line it returns on RequestClose is stored in
 * Result.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using System.Collections.Generic;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class DocumentLineAllocationDetailDialog : TerminalDialog
{
    public DocumentLine? Result = null;
    private readonly DocumentLineDetailViewModel _viewModel;

    public DocumentLineAllocationDetailDialog(Document document, DocumentLine documentLine, List<HandlingUnit>? handlingUnits, bool isViewMode)
    {
        InitializeComponent();
        _viewModel = new(document, documentLine, handlingUnits, isViewMode);
        DataContext = _viewModel;
        _viewModel.RequestClose += ViewModel_RequestClose;
    }

    private void ViewModel_RequestClose(bool hasResult, DocumentLine? result)
    {
        Result = result;
        DialogResult = hasResult;
    }
}
