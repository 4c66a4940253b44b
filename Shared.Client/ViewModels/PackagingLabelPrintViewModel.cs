/*
 * Fetches the printers, the packaging label reports not marked internal, and the session's
 * terminal. Only after all of these lookups finish does it fill the lists on the UI thread. It
 * then preselects the terminal's printer, report and copy count. IsComplete is true only with a
 * printer, a report and a positive copy count chosen.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Reporting.Interfaces;
using Shared.Client.Managers;
using Shared.Common.Entities;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.ViewModels;

/// <summary>
/// The printer, the packaging label report and the number of copies of a packaging label print, starting from the
/// terminal's packaging label settings.
/// </summary>
public partial class PackagingLabelPrintViewModel : ObservableObject
{
    [ObservableProperty]
    private ObservableCollection<string> printers = [];

    [ObservableProperty]
    private ObservableCollection<ReportFile> reportFiles = [];

    [ObservableProperty]
    private string? selectedPrinter;

    [ObservableProperty]
    private ReportFile? selectedReportFile;

    [ObservableProperty]
    private int numCopies = 1;

    public bool IsComplete => !string.IsNullOrEmpty(SelectedPrinter) && SelectedReportFile != null && NumCopies > 0;

    public async Task LoadAsync()
    {
        var messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        try
        {
            var sessionManager = ServiceLocator.GetRequiredService<SessionManager>();
            List<string> printers = ServiceLocator.GetRequiredService<IPrintingService>().GetPrinters();
            // Only reports of the packaging label type that are not internal are offered.
            List<ReportFile> reportFiles = (await ServiceLocator.GetRequiredService<IReportFileService>().GetByTypeIdAsync("packaginglabels"))
                .Where(r => !r.IsInternal)
                .ToList();
            // Without a terminal in the session, no terminal is looked up, and the defaults stay:
            // nothing selected and one copy.
            Terminal? terminal = sessionManager.TerminalId.HasValue
                ? await ServiceLocator.GetRequiredService<ITerminalService>().FindByIdAsync(sessionManager.TerminalId.Value)
                : null;

            // The collections are replaced by new instances rather than changed in place, and the
            // selections are set inside the same UI-thread callback.
            ServiceLocator.GetRequiredService<IUIThreadHelper>().RunOnUIThread(() =>
            {
                Printers = new ObservableCollection<string>(printers);
                ReportFiles = new ObservableCollection<ReportFile>(reportFiles);

                if (terminal != null)
                {
                    // A saved printer or report that is no longer in the lists leaves its
                    // selection null, so IsComplete stays false.
                    SelectedPrinter = Printers.FirstOrDefault(p => p == terminal.PackagingLabelPrinter);
                    SelectedReportFile = ReportFiles.FirstOrDefault(r => r.Id == terminal.PackagingLabelReport);
                    // Clamps a stored count of 0 or below to 1: for example, 0 becomes 1 and 3
                    // stays 3.
                    NumCopies = Math.Max(1, terminal.PackagingLabelNumCopies);
                }
            });
        }
        catch (Exception ex)
        {
            // A failure in any lookup shows an error dialog and leaves the lists as they were.
            messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }
}
