/*
 * Lets the user pick a printer, report and number of copies for a production run product's
 * packaging labels. Label loads its choices in the background, and every change to Label re-checks
 * whether Print can run. Print stores the three choices in Result and closes with true. Cancel
 * closes with false and leaves Result null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Chooses the printer, the packaging label report and the number of copies for a production product's labels,
/// starting from the terminal's packaging label settings.
/// </summary>
[ObservableObject]
public partial class PrintPackagingLabelDialog : TerminalDialog
{
    public (string Printer, ReportFile ReportFile, int NumCopies)? Result { get; private set; }

    public ProductionRunProductModel ProductionRunProduct { get; }

    public PackagingLabelPrintViewModel Label { get; } = new();

    public PrintPackagingLabelDialog(ProductionRunProductModel productionRunProduct)
    {
        InitializeComponent();

        ProductionRunProduct = productionRunProduct;
        // CanPrint depends only on Label.IsComplete, and Label has no link to the command, so the
        // command is re-evaluated on each of its property changes.
        Label.PropertyChanged += (_, _) => PrintCommand.NotifyCanExecuteChanged();

        DataContext = this;

        _ = Label.LoadAsync();
    }

    [RelayCommand(CanExecute = nameof(CanPrint))]
    private void Print()
    {
        Result = (Label.SelectedPrinter!, Label.SelectedReportFile!, Label.NumCopies);
        DialogResult = true;
    }

    private bool CanPrint()
    {
        return Label.IsComplete;
    }

    [RelayCommand]
    private void Cancel()
    {
        DialogResult = false;
    }
}
