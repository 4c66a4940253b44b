/*
 * Shows a stock map view model as a terminal dialog, closing when the view model requests it and
 * disposing the view model after the window closes.
 */
using Shared.Client.Wpf.ViewModels;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs
{
    /// <summary>
    /// Логика взаимодействия для ProductionStockMapDialog.xaml
    /// </summary>
    public partial class ProductionStockMapDialog : TerminalDialog
    {

        public ProductionStockMapItem Result { get; set; }

        public ProductionStockMapDialog(ProductionStockMapViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            viewModel.RequestClose += ViewModel_RequestClose;
            Closed += (_, _) => viewModel.Dispose();
        }

        private void ViewModel_RequestClose(bool hasResult, ProductionStockMapItem result)
        {
            // Result is stored before DialogResult because setting DialogResult closes a modal
            // window, and the caller reads Result after ShowDialog returns.
            Result = result;
            DialogResult = hasResult;
        }
    }
}
