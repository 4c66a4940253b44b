/*
 * Previews the document with the given id. The view model gets a reference back to this dialog and
 * decides when it ends, raising RequestClose with a bool that becomes DialogResult.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using Shared.Wpf.Components;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Shared.Client.Wpf.TerminalDialogs;

public partial class DocumentECPreviewDialog : TerminalDialog
{
    private readonly DocumentECPreviewViewModel _viewModel;

    public DocumentECPreviewDialog(Guid documentId)
    {
        InitializeComponent();
        _viewModel = new(documentId);
        _viewModel.Window = this;
        DataContext = _viewModel;
        _viewModel.RequestClose += ViewModel_RequestClose;

    }

    private void ViewModel_RequestClose(bool result)
    {
        DialogResult = result;
    }
}
