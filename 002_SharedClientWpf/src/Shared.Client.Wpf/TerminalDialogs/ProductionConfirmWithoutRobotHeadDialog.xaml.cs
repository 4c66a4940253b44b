using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Reporting.Interfaces;
using Shared.Client.Managers;
using Shared.Common.Entities;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Wpf.Components;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Confirms a box that the labelling robot did not read, and whether to print its packaging label
/// (printer, report and copies, starting from the terminal's packaging label settings).
/// </summary>
[ObservableObject]
public partial class ProductionConfirmWithoutRobotHeadDialog : TerminalDialog
{
    private readonly IMessageDialogService _messageDialogService;
    private readonly IPrintingService _printingService;
    private readonly IReportFileService _reportFileService;
    private readonly ITerminalService _terminalService;
    private readonly SessionManager _sessionManager;
    private readonly IUIThreadHelper _uiThreadHelper;

    public (bool PrintLabel, string Printer, ReportFile ReportFile, int NumCopies)? Result { get; private set; }

    [ObservableProperty]
    private ObservableCollection<string> printers = [];

    [ObservableProperty]
    private ObservableCollection<ReportFile> reportFiles = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private bool printLabel = true;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string? selectedPrinter;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private ReportFile? selectedReportFile;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private int numCopies = 1;

    public ProductionConfirmWithoutRobotHeadDialog()
    {
        InitializeComponent();

        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _printingService = ServiceLocator.GetRequiredService<IPrintingService>();
        _reportFileService = ServiceLocator.GetRequiredService<IReportFileService>();
        _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
        _sessionManager = ServiceLocator.GetRequiredService<SessionManager>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        DataContext = this;

        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        try
        {
            List<string> printers = _printingService.GetPrinters();
            List<ReportFile> reportFiles = (await _reportFileService.GetByTypeIdAsync("packaginglabels"))
                .Where(r => !r.IsInternal)
                .ToList();
            Terminal? terminal = _sessionManager.TerminalId.HasValue
                ? await _terminalService.FindByIdAsync(_sessionManager.TerminalId.Value)
                : null;

            _uiThreadHelper.RunOnUIThread(() =>
            {
                Printers = new ObservableCollection<string>(printers);
                ReportFiles = new ObservableCollection<ReportFile>(reportFiles);

                if (terminal != null)
                {
                    SelectedPrinter = Printers.FirstOrDefault(p => p == terminal.PackagingLabelPrinter);
                    SelectedReportFile = ReportFiles.FirstOrDefault(r => r.Id == terminal.PackagingLabelReport);
                    NumCopies = Math.Max(1, terminal.PackagingLabelNumCopies);
                }
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        Result = (PrintLabel, SelectedPrinter ?? string.Empty, SelectedReportFile!, NumCopies);
        DialogResult = true;
    }

    private bool CanConfirm()
    {
        if (!PrintLabel)
        {
            return true;
        }

        return !string.IsNullOrEmpty(SelectedPrinter) && SelectedReportFile != null && NumCopies > 0;
    }

    [RelayCommand]
    private void Cancel()
    {
        DialogResult = false;
    }
}
