using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.ViewModels;
using Shared.Common.Entities;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Confirms a box that the labelling robot did not read, and whether to print its packaging label
/// (printer, report and copies, starting from the terminal's packaging label settings).
/// </summary>
[ObservableObject]
public partial class ProductionConfirmWithoutRobotHeadDialog : TerminalDialog
{
    public (bool PrintLabel, string Printer, ReportFile ReportFile, int NumCopies)? Result { get; private set; }

    public PackagingLabelPrintViewModel Label { get; } = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private bool printLabel = true;

    public ProductionConfirmWithoutRobotHeadDialog()
    {
        InitializeComponent();

        // Confirm depends on Label.IsComplete, so every label change re-evaluates it.
        Label.PropertyChanged += (_, _) => ConfirmCommand.NotifyCanExecuteChanged();

        DataContext = this;

        _ = Label.LoadAsync();
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // When PrintLabel is false, Printer is empty and ReportFile may be null, so callers must
        // check PrintLabel first.
        Result = (PrintLabel, Label.SelectedPrinter ?? string.Empty, Label.SelectedReportFile!, Label.NumCopies);
        DialogResult = true;
    }

    private bool CanConfirm()
    {
        // Without a label, confirming is always allowed. With one, the printer settings must be
        // complete.
        return !PrintLabel || Label.IsComplete;
    }

    [RelayCommand]
    private void Cancel()
    {
        DialogResult = false;
    }
}
