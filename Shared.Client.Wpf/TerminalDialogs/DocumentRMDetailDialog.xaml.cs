/*
 * Shows document detail, built either from an id or from a document the caller already holds. The
 * view model is given a reference to this window, and its RequestClose event just closes it.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using Shared.Wpf.Components;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Shared.Client.Wpf.TerminalDialogs
{
    public partial class DocumentRMDetailDialog : TerminalDialog
    {
        private readonly DocumentRMDetailViewModel _viewModel;

        public DocumentRMDetailDialog(Guid? documentId = null, Document? document = null)
        {
            InitializeComponent();
            _viewModel = new(documentId, document);
            _viewModel.Window = this;
            DataContext = _viewModel;
            _viewModel.RequestClose += ViewModel_RequestClose;
        }

        private void ViewModel_RequestClose()
        {
            // Closing without setting DialogResult means no outcome flag is returned.
            Close();
        }

    }
}
