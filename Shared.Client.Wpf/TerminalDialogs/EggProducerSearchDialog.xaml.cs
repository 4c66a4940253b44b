/*
 * Lets the user search for and pick an egg producer, filtered by production system, producer type
 * and, optionally, a fixed list of location ids. The constructor resolves its services and starts
 * InitializeAsync without awaiting it. InitializeAsync loads the lookup lists, applies the initial
 * selections, loads the grid once, and only then sets _isInitialized, so that later selection
 * changes re-query the grid. RefreshItemsAsync builds the filter from the current selections and
 * replaces Items. Confirm copies SelectedItem into Result and closes the dialog with DialogResult
 * true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using Shared.Wpf.Components;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.TerminalDialogs;

[ObservableObject]
public partial class EggProducerSearchDialog : TerminalDialog
{
    /// <summary>
    /// Assigned only by Confirm, and only when a row is selected, so callers should read it after
    /// DialogResult is true.
    /// </summary>
    public EggProducer Result;

    private readonly IEggProducerService _eggProducerService;
    private readonly IEggProductionSystemService _eggProductionSystemService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;
    /// <summary>
    /// Stays false until the first grid load finishes, which keeps the selection-changed hooks from
    /// querying while the initial selections are applied.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// When set, this list goes into every filter and the producer type filter is hidden.
    /// </summary>
    private List<Guid>? _locationIds;
    public ObservableCollection<EggProducer> Items { get; } = [];

    [ObservableProperty]
    private ObservableCollection<EggProductionSystem> eggProductionSystems = [];

    [ObservableProperty]
    public EggProductionSystem? selectedEggProductionSystem;

    [ObservableProperty]
    public ObservableCollection<Option<EggProducerType?>> eggProducerTypeOptions = [];

    [ObservableProperty]
    public Option<EggProducerType?>? selectedEggProducerTypeOption;

    [ObservableProperty]
    private EggProducer? selectedItem;

    [ObservableProperty]
    private bool isEggProducerTypeFilterVisible = true;

    public EggProducerSearchDialog(
        Guid? eggProductionSystemId,
        EggProducerTypeCode? eggProducerTypeCode,
        List<Guid>? locationIds = null)
    {
        // Lets the XAML bind straight to this dialog's generated properties and commands.
        DataContext = this;

        _eggProducerService = ServiceLocator.GetRequiredService<IEggProducerService>();
        _eggProductionSystemService = ServiceLocator.GetRequiredService<IEggProductionSystemService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        InitializeComponent();

        // A location change reloads only the lookup lists, not the grid, and the returned task is
        // discarded.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Location>>(x => RefreshDataAsync());

        if (locationIds != null)
        {
            _locationIds = locationIds;
            IsEggProducerTypeFilterVisible = false;
        }

        // The task is discarded, but InitializeAsync catches its own exceptions.
        _ = InitializeAsync(eggProductionSystemId, eggProducerTypeCode);
    }

    private async Task InitializeAsync(Guid? eggProductionSystemId, EggProducerTypeCode? eggProducerTypeCode)
    {
        try
        {
            await RefreshDataAsync();

            if (eggProductionSystemId is not null)
            {
                // No refresh runs here because _isInitialized is still false. An id that matches
                // no system leaves the selection null, so there is no system filter.
                SelectedEggProductionSystem = EggProductionSystems
                    .FirstOrDefault(eps => eps.Id == eggProductionSystemId);
            }

            if (eggProducerTypeCode is not null)
            {
                SelectedEggProducerTypeOption = EggProducerTypeOptions
                    .FirstOrDefault(ept => ept.Item?.Code == eggProducerTypeCode);
            }

            await RefreshItemsAsync();

            _isInitialized = true;
        }
        catch (Exception ex)
        {
            _messageDialogService.ShowError($"Erro ao inicializar: {ex.Message}", "Erro interno");
            // A failed start shows the error and closes the dialog with no result.
            DialogResult = false;
        }
    }

    protected async Task RefreshDataAsync()
    {
        RefreshEggProducerTypes();

        await Task.WhenAll(
            RefreshEggProductionSystemsAsync());
    }

    protected async Task RefreshEggProductionSystemsAsync()
    {
        var eggProductionSystems = await _eggProductionSystemService.GetAllAsync();

        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            // The id is captured before Clear because the bound selection may be lost. It is then
            // restored by id, since the service returns new instances.
            var selectedEggProductionSystemId = SelectedEggProductionSystem?.Id;
            EggProductionSystems.Clear();

            foreach (var eggProductionSystem in eggProductionSystems)
            {
                EggProductionSystems.Add(eggProductionSystem);
            }

            SelectedEggProductionSystem = selectedEggProductionSystemId is null
                ? null
                : EggProductionSystems.FirstOrDefault(x => x.Id == selectedEggProductionSystemId);
        });
    }

    private void RefreshEggProducerTypes()
        => _uiThreadHelper.RunOnUIThread(() =>
        {
            var eggProducerTypesList = EggProducerType.List();
            var selectedEggProducerTypeCode = SelectedEggProducerTypeOption?.Item?.Code;

            EggProducerTypeOptions.Clear();
            // The null-item option stands for no type filter, because its Item?.Code is null.
            EggProducerTypeOptions.Add(new Option<EggProducerType?>(null, "[Todos]"));
            foreach (var eggProducerType in eggProducerTypesList)
            {
                EggProducerTypeOptions.Add(new Option<EggProducerType?>(eggProducerType, eggProducerType.Name));
            }

            SelectedEggProducerTypeOption = selectedEggProducerTypeCode is null
                ? EggProducerTypeOptions.FirstOrDefault(o => o.Item is null)
                : EggProducerTypeOptions.FirstOrDefault(o => o.Item?.Code == selectedEggProducerTypeCode);
        });

    private async Task RefreshItemsAsync()
        => await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            // The filter is read on the UI thread, so it reflects the selections at the moment the
            // query starts.
            var filter = new EggProducerFilter
            {
                EggProductionSystemId = SelectedEggProductionSystem?.Id,
                EggProducerTypeCode = SelectedEggProducerTypeOption?.Item?.Code,
                LocationIds = _locationIds
            };

            var items = await _eggProducerService.GetAllAsync(filter);
            // The grid is cleared only after the query returns, so the old rows stay visible while
            // it runs.
            Items.Clear();

            foreach (var item in items)
            {
                Items.Add(item);
            }
        });

    [RelayCommand]
    public void Cancel()
    {
        DialogResult = false;
    }

    [RelayCommand]
    private void Confirm()
    {
        // Without a selection the command does nothing and the dialog stays open.
        if (SelectedItem is null) { return; }

        Result = SelectedItem;
        DialogResult = true;
    }

    [RelayCommand]
    public async Task Refresh()
    {
        await RefreshItemsAsync();
    }

    [RelayCommand]
    public void GridDoubleClick(EggProducer selectedItem)
    {
        // Guards against the command parameter arriving null when no row is under the click.
        if (selectedItem is null)
        {
            return;
        }

        SelectedItem = selectedItem;
        Confirm();
    }

    [RelayCommand]
    public async Task Search()
    {
        await RefreshItemsAsync();
    }

    partial void OnSelectedEggProductionSystemChanged(EggProductionSystem? oldValue, EggProductionSystem? newValue)
    {
        // During initialization InitializeAsync does the single load itself, so changes made then
        // are ignored here.
        if (!_isInitialized) { return; }

        _ = RefreshItemsAsync();
    }

    partial void OnSelectedEggProducerTypeOptionChanged(Option<EggProducerType?>? oldValue, Option<EggProducerType?>? newValue)
    {
        // Same gate as the system filter: changing the type re-queries the grid only after
        // initialization.
        if (!_isInitialized) { return; }

        _ = RefreshItemsAsync();
    }
}
