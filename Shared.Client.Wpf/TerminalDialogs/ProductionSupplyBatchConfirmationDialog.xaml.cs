/*
 * Shows a batch confirmation view model as a terminal dialog and closes it with the yes-or-no
 * answer that the view model reports.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs
{
    /// <summary>
    /// Логика взаимодействия для ProductionSupplyBatchConfirmationDialog.xaml
    /// </summary>
    public partial class ProductionSupplyBatchConfirmationDialog : TerminalDialog
    {
        public ProductionSupplyBatchConfirmationDialog(ProductionSupplyBatchConfirmationViewModel viewModel)
        {
            viewModel.RequestClose += ViewModel_RequestClose;

            DataContext = viewModel;

            InitializeComponent();
        }

        private void ViewModel_RequestClose(bool result)
        {
            // In a window opened with ShowDialog, assigning DialogResult closes it, and ShowDialog
            // returns this value to the caller.
            DialogResult = result;
        }
    }
}
