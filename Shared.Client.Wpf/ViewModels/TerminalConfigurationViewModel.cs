/*
 * Loads one terminal's configuration together with the lookup lists it can pick from (egg graders,
 * locations, printers and report files), and saves it back. The constructor resolves its services
 * from the service locator and starts initialization without awaiting it. Initialization first
 * fills every lookup collection, then fetches the terminal with its template screens and wraps it
 * in a TerminalModel whose selections point at items of those collections. Save validates the
 * model, persists it through the terminal service and reloads the returned entity. When the API
 * client is connected, Save also pushes the saved terminal over the hub.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Reporting.Interfaces;
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels;
public partial class TerminalConfigurationViewModel : ObservableObject
{
    #region Properties

    private readonly IApiClient _apiClient;
    private readonly IEggGraderService _eggGraderService;
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IPrintingService _printingService;
    private readonly IReportFileService _reportFileService;
    private readonly ITerminalService _terminalService;
    private readonly IUIThreadHelper _uiThreadHelper;

    /// <summary>
    /// True only when the loaded template has a screen whose code is "production". A missing
    /// template or screen list gives false. The change notification is raised only when
    /// TerminalModel itself is replaced.
    /// </summary>
    public bool IsProductionTerminal
        => TerminalModel.TerminalTemplate?.TerminalTemplateScreens?
            .Any(tts => tts.TerminalScreen?.Code == "production") ?? false;

    [ObservableProperty] private ObservableCollection<EggGrader> eggGraders = [];
    [ObservableProperty] private ObservableCollection<Location> componentLocations = [];
    [ObservableProperty] private ObservableCollection<Location> finishedProductLocations = [];
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsProductionTerminal))] private TerminalModel terminalModel = new();
    [ObservableProperty] public ObservableCollection<string> printers = [];
    [ObservableProperty] public ObservableCollection<ReportFile> documentReports = [];
    [ObservableProperty] public ObservableCollection<ReportFile> palletLabelReports = [];
    [ObservableProperty] public ObservableCollection<ReportFile> packagingLabelReports = [];

    #endregion

    #region Initialization

    public TerminalConfigurationViewModel(Guid terminalId)
    {
        _apiClient = ServiceLocator.GetRequiredService<IApiClient>();
        _eggGraderService = ServiceLocator.GetRequiredService<IEggGraderService>();
        _locationService = ServiceLocator.GetRequiredService<ILocationService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _printingService = ServiceLocator.GetRequiredService<IPrintingService>();
        _reportFileService = ServiceLocator.GetRequiredService<IReportFileService>();
        _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        // The returned task is not awaited, so the constructor returns before any data is loaded.
        // Failures surface later through the dialog shown in InitializeAsync's catch.
        InitializeAsync(terminalId);
    }

    private async Task InitializeAsync(Guid terminalId)
    {
        try
        {
            // Must finish before LoadTerminal, which matches the terminal's ids against these
            // collections. Run afterwards, every selection would resolve to null.
            await RefreshData();
            // Include paths for the chain template, then screens, then screen, for example
            // "TerminalTemplate.TerminalTemplateScreens.TerminalScreen". IsProductionTerminal
            // needs this chain to read each screen's Code.
            string[] includeProps =
            [
                        nameof(Terminal.TerminalTemplate),
                        $"{nameof(Terminal.TerminalTemplate)}.{nameof(Terminal.TerminalTemplate.TerminalTemplateScreens)}",
                        $"{nameof(Terminal.TerminalTemplate)}.{nameof(Terminal.TerminalTemplate.TerminalTemplateScreens)}.{nameof(TerminalTemplateScreen.TerminalScreen)}"
            ];
            var terminal = await _terminalService.FindByIdAsync(terminalId, includeProps);
            if (terminal == null)
            {
                // A missing terminal ends up in the same catch as a service failure, so the user
                // sees the same dialog.
                throw new Exception("Terminal não encontrado");
            }
            LoadTerminal(terminal);
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, $"Erro interno ao iniciar: {ex.Message}", MessageDialogButton.OK, MessageDialogIcon.None);
        }
    }

    /// <summary>
    /// Replaces each selected grader or location with the item of the matching lookup collection
    /// that has the same id, so the selection is the very object held in the list. An id that is
    /// not in the list leaves that selection null.
    /// </summary>
    protected void LoadTerminal(Terminal terminal)
    {
        var model = new TerminalModel(terminal);
        if (model.EggGraderId.HasValue)
        {
            model.EggGrader = EggGraders.FirstOrDefault(l => l.Id == model.EggGraderId);
        }
        if (model.ComponentLocationId.HasValue)
        {
            model.ComponentLocation = ComponentLocations.FirstOrDefault(l => l.Id == model.ComponentLocationId);
        }
        if (model.FinishedProductLocationId.HasValue)
        {
            model.FinishedProductLocation = FinishedProductLocations.FirstOrDefault(l => l.Id == model.FinishedProductLocationId);
        }
        TerminalModel = model;
    }

    protected async Task RefreshData()
    {
        // The seven refreshes start together. An exception from any of them is rethrown by the
        // await and reaches InitializeAsync's catch.
        await Task.WhenAll([
            RefreshComponentLocations(),
            RefreshDocumentReports(),
            RefreshEggGraders(),
            RefreshFinishedProductLocations(),
            RefreshPalletLabelReports(),
            RefreshPackagingLabelReports(),
            RefreshPrinters()
        ]);
    }
    protected async Task RefreshComponentLocations()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            // Clearing happens before the fetch, so the list stays empty while the call runs. The
            // selected id is read from TerminalModel rather than from the list, so the clear does
            // not lose it.
            ComponentLocations.Clear();
            var locations = await _locationService.GetAllAsync();
            var selectedComponentLocationId = TerminalModel.ComponentLocation?.Id;
            foreach (var location in locations)
            {
                ComponentLocations.Add(location);
            }
            // Reselects by id: if id 5 was selected, the new instance with Id 5 is assigned. If
            // that id is no longer returned, the selection becomes null.
            TerminalModel.ComponentLocation = selectedComponentLocationId == null ? null : ComponentLocations.FirstOrDefault(u => u.Id == selectedComponentLocationId);
        });
    }
    protected async Task RefreshFinishedProductLocations()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            FinishedProductLocations.Clear();
            var locations = await _locationService.GetAllAsync();
            var selectedFinishedLocationId = TerminalModel.FinishedProductLocation?.Id;
            foreach (var location in locations)
            {
                FinishedProductLocations.Add(location);
            }
            TerminalModel.FinishedProductLocation = selectedFinishedLocationId == null ? null : FinishedProductLocations.FirstOrDefault(u => u.Id == selectedFinishedLocationId);
        });
    }
    protected async Task RefreshEggGraders()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            // Unlike the location refreshes, this one fetches before clearing, so the old items
            // stay visible during the call.
            var list = await _eggGraderService.GetAllAsync();
            var selectedEggGraderId = TerminalModel.EggGrader?.Id;
            EggGraders.Clear();
            foreach (var eggGrader in list)
            {
                EggGraders.Add(eggGrader);
            }
            TerminalModel.EggGrader = selectedEggGraderId == null ? null : EggGraders.FirstOrDefault(eg => eg.Id == selectedEggGraderId);
        });
    }
    protected async Task RefreshPrinters()
    {
        // GetPrinters is synchronous, and no selection is restored after the list is rebuilt.
        await _uiThreadHelper.RunOnUIThreadAsync(() =>
        {
            var records = _printingService.GetPrinters();
            Printers.Clear();
            foreach (var printer in records)
            {
                Printers.Add(printer);
            }
        });
    }
    protected async Task RefreshPalletLabelReports()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            // The type id string chooses the report category. Reports flagged IsInternal are left
            // out of the list.
            var reportFiles = await _reportFileService.GetByTypeIdAsync("palletlabels");
            var reports = reportFiles.Where(pr => !pr.IsInternal).ToList();
            PalletLabelReports.Clear();
            foreach (var report in reports)
            {
                PalletLabelReports.Add(report);
            }
        });
    }
    protected async Task RefreshPackagingLabelReports()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var reportFiles = await _reportFileService.GetByTypeIdAsync("packaginglabels");
            var reports = reportFiles.Where(pr => !pr.IsInternal).ToList();
            PackagingLabelReports.Clear();
            foreach (var report in reports)
            {
                PackagingLabelReports.Add(report);
            }
        });
    }
    protected async Task RefreshDocumentReports()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var reportFiles = await _reportFileService.GetByTypeIdAsync("documents");
            var reports = reportFiles.Where(pr => !pr.IsInternal).ToList();
            DocumentReports.Clear();
            foreach (var report in reports)
            {
                DocumentReports.Add(report);
            }
        });
    }

    #endregion

    #region Save
    /// <summary>
    /// The only rule is that a pallet label printer is chosen. Task.FromResult wraps the result
    /// because no asynchronous work is done.
    /// </summary>
    protected async Task<bool> Validate()
    {
        if (TerminalModel.PalletLabelPrinter == null)
        {
            _messageDialogService.Show("Impressora vazia ou inválida", "Erro validação");
            return false;
        }
        return await Task.FromResult(true);
    }

    [RelayCommand] public async Task Save()
    {
        bool valid = await Validate();
        if (!valid)
        {
            return;
        }

        // A null Id marks a record that has never been saved, so the message is chosen before
        // SaveAsync assigns one.
        var entity = TerminalModel.GetEntity();
        string message = entity.Id == null ? "Registo Criado!" : "Registo Atualizado!";

        try
        {
            entity = await _terminalService.SaveAsync(entity);
            // Reloading from the returned entity brings in values set while saving, such as a new
            // Id. It also rematches the selections against the lookup lists.
            LoadTerminal(entity);
            _messageDialogService.Show(message, "Successo", MessageDialogButton.OK, MessageDialogIcon.Information);
            // Inform the terminals to update their configurations         
            if (_apiClient.IsConnected)
            {
                // A failed hub notification is ignored. The save has already succeeded and been
                // reported to the user.
                try
                {
                    await _apiClient.Hub.Terminal_UpdateAsync(entity);
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            var sb = new System.Text.StringBuilder();
            // Walks the InnerException chain and writes one message per line. For example, an
            // outer "Save failed" wrapping "Timeout" produces two lines.
            while (ex != null)
            {
                sb.AppendLine(ex.Message);
                ex = ex.InnerException!;
            }
            _messageDialogService.Show($"Erro: {sb.ToString()}", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    #endregion
}
