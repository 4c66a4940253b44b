/*
 * Runs the production screen of a grading terminal. On startup it loads the session's terminal,
 * the terminal's egg grader and the reference lists. It then resumes the grader's unfinished
 * production run, or creates a new draft run; a resumed run dated before today is finished and
 * replaced by a new draft. Product, supply and batch commands mostly call a production-run service
 * operation that returns the updated run, and that run is rebuilt into the bound model; other
 * commands edit the model in memory and persist it through SaveAsync. Writes run through
 * ExecuteExclusiveAsync, one reentrant gate that also drives IsBusy, while SuppressExternalRefresh
 * holds back run-updated events so they collapse into one reload after local work ends. Document
 * events schedule a 200 ms debounced replenishment recalculation, and scanned barcodes move stock
 * into or out of the run's origin location.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reactive.Disposables;
using System.Windows.Data;
using System.Windows.Media;
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Data.Entities.Enums;
using Microsoft.Extensions.Logging;
using Shared.Client.Extensions;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.ViewModels;
using Shared.Client.Wpf.Dialogs;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Disposables;
using Shared.Common.Dtos;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Exceptions;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Services;
using Shared.Common.ValueObjects;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Services;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using Shared.Wpf.GroupDescriptions;
using Shared.Wpf.Interfaces;
using ThrottleDebounce;
using Document = Shared.Common.Entities.Document;

namespace Shared.Client.Wpf.ViewModels;

public partial class ProductionRunViewModel : ViewModelBase, ITextInputHandler
{
    /// <summary>
    /// Single-slot gate that serialises the outermost call of every ExecuteExclusiveAsync, so only
    /// one exclusive operation on this view model runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _operationGate = new(1, 1);
    /// <summary>
    /// Nesting depth of exclusive operations in the current async flow. AsyncLocal values flow into
    /// the awaited callees of the action. A SaveAsync started inside an exclusive action therefore
    /// sees a depth above zero and runs at once. Waiting for _operationGate would never finish
    /// there, because its own caller holds it.
    /// </summary>
    private readonly AsyncLocal<int> _exclusiveDepth = new();

    // Dependencies injected via constructor
    private readonly IDocumentService _documentService;
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly IEggGraderService _eggGraderService;
    private readonly IEggGraderProductService _eggGraderProductService;
    private readonly IEggProductionSystemService _eggProductionSystemService;
    private readonly IHandlingUnitService _handlingUnitService;
    private readonly IInventoryService _inventoryService;
    private readonly ILogger<ProductionRunViewModel> _logger;
    private readonly ILotService _lotService;
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductService _productService;
    private readonly ProductionReplenishmentService _productionReplenishmentService;
    private readonly IProductionBatchService _productionBatchService;
    private readonly IProductionRunService _productionRunService;
    private readonly IProductionRunStatusService _productionRunStatusService;
    private readonly IProductionRunSupplyStatusService _productionRunSupplyStatusService;
    private readonly IProductionStateService _productionStateService;
    private readonly ISequenceCounterService _sequenceCounterService;
    private readonly ISeriesService _seriesService;
    private readonly StockMovementHelperService _stockMovementHelperService;
    private readonly ITerminalService _terminalService;
    private readonly IToastManager _toastManager;
    private readonly ITradeLotService _tradeLotService;
    private readonly IUIThreadHelper _uiThreadHelper;

    /// <summary>
    /// Source of entity created and updated events; the constructor registers four handlers on it
    /// and keeps their registrations in _disposables, so Dispose can unsubscribe them.
    /// </summary>
    private readonly IEntityEventStore _entityEventStore;

    // Additional collections
    private readonly CompositeDisposable _disposables = new();

    /// <summary>
    /// Provides the session's terminal Id; RefreshTerminal throws when it is null, so nothing else
    /// can load without it.
    /// </summary>
    private readonly SessionManager _sessionManager;
    /// <summary>
    /// Number of open SuppressExternalRefresh scopes. It is changed only with Interlocked, so
    /// overlapping commands keep an exact count. While it is above zero, run-updated events are
    /// deferred instead of reloading the model.
    /// </summary>
    private int _suppressRefreshCount;
    /// <summary>
    /// 1 when a run refresh was requested during suppression, otherwise 0. Interlocked.Exchange
    /// reads and clears it in one step, so several deferred events lead to a single reload.
    /// </summary>
    private int _refreshPending;
    /// <summary>
    /// Token source of the newest RefreshProductionRunAsync call; swapping in a new one cancels the
    /// previous call, so only the latest reload is meant to finish.
    /// </summary>
    private System.Threading.CancellationTokenSource? _refreshCts;

    /// <summary>
    /// Debounced wrapper built in the constructor. Calls that arrive within 200 ms of each other
    /// collapse into one RefreshReplenishments run, which starts 200 ms after the last call
    /// (trailing edge only, no leading call).
    /// </summary>
    private readonly ThrottleDebounce.RateLimitedFunc<Task> _refreshReplenishmentsDebounced;

    /// <summary>
    /// Inverse of IsRunning; the NotifyPropertyChangedFor attributes on isRunning raise change
    /// notifications for this property and both button visibilities.
    /// </summary>
    public bool IsStopped => !IsRunning;

    /// <summary>
    /// Start is visible only while the run is not in progress and Stop only while it is, so exactly
    /// one of the two buttons shows.
    /// </summary>
    public System.Windows.Visibility StartButtonVisibility
        => IsRunning ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

    public System.Windows.Visibility StopButtonVisibility
        => IsRunning ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

    // Runtime state
    private Terminal? _terminal;
    /// <summary>
    /// Building of the terminal's location: the location's direct parent when it has one, otherwise
    /// the location itself; RefreshTerminal climbs only one level.
    /// </summary>
    private Location? _terminalBuilding;
    /// <summary>
    /// Series used by every stock-movement document this view model creates: replenishment adds and
    /// returns, consumable swaps and barcode moves.
    /// </summary>
    private Series? _terminalSeries;
    /// <summary>
    /// Reference lists filled by RefreshData. Status changes look entries up by Code with First, so
    /// a code missing from the loaded list throws InvalidOperationException at that point.
    /// </summary>
    private List<DocumentStatus> _documentStatuses = new();
    private List<DocumentType> _documentTypes = new();
    private List<ProductionState> _productionStates = new();
    private List<ProductionRunStatus> _productionRunStatuses = new();
    private List<ProductionRunSupplyStatus> _productionRunSupplyStatuses = new();

    // === Observable Properties ===
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ShowEggGraderSettingsCommand))]
    private ProductionRunModel productionRunModel = new();

    /// <summary>
    /// Grader of the terminal, wrapped in a model. LoadDataAsync and PrepareNewProductionRunAsync
    /// throw when it has no Id. RefreshEggGraderAsync replaces it whenever an EggGrader created
    /// event arrives.
    /// </summary>
    [ObservableProperty]
    private EggGraderModel? eggGrader;

    /// <summary>
    /// Bound list of egg production systems; RefreshEggProductionSystems clears and refills this
    /// same instance on the UI thread, so existing bindings stay attached.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<EggProductionSystem> eggProductionSystems = new();

    /// <summary>
    /// Replenishment row selected in the grid; each change re-evaluates whether AddReplenishment
    /// and ReturnReplenishment can run.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddReplenishmentCommand))]
    [NotifyCanExecuteChangedFor(nameof(ReturnReplenishmentCommand))]
    public ProductionReplenishmentLineModel? selectedReplenishment;

    /// <summary>
    /// Flat rows behind ReplenishmentsView, rebuilt by RefreshReplenishments: one row per
    /// replenishment line, or one placeholder row for a replenishment that has no lines.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<ProductionReplenishmentLineModel> replenishments = new();

    /// <summary>
    /// Consumable row selected in the grid; SwapConsumable is enabled only while this is set.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SwapConsumableCommand))]
    public ConsumableModel? selectedConsumable;

    /// <summary>
    /// Rows behind ConsumablesView, rebuilt in place by RefreshConsumables from the grader's
    /// equipment.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<ConsumableModel> consumables = new();

    /// <summary>
    /// View over the active products. It is null until the first SetupProductionRunModelAsync, and
    /// is replaced each time the model is replaced, because it must wrap the new model's
    /// collection.
    /// </summary>
    [ObservableProperty]
    private ListCollectionView productionRunProductsView = default!;

    /// <summary>
    /// Built once in the constructor over Replenishments, which is refilled in place, so the view
    /// never needs replacing.
    /// </summary>
    [ObservableProperty]
    private ListCollectionView replenishmentsView = default!;

    /// <summary>
    /// Built once in the constructor over Consumables, which is refilled in place by
    /// RefreshConsumables.
    /// </summary>
    [ObservableProperty]
    private ListCollectionView consumablesView = default!;

    /// <summary>
    /// True only while the run's status code is "in_progress", as computed by RefreshIsRunning
    /// after every model rebuild or status change.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StartButtonVisibility))]
    [NotifyPropertyChangedFor(nameof(StopButtonVisibility))]
    [NotifyPropertyChangedFor(nameof(IsStopped))]
    private bool isRunning;

    /// <summary>
    /// Running-state text and colour (next property); they start as a no-information text with a
    /// light grey brush.
    /// </summary>
    [ObservableProperty]
    private string mobaRunningStateText = "Estado: Sem informação";

    [ObservableProperty]
    private Brush? mobaRunningStateColor = Brushes.LightGray;

    /// <summary>
    /// Grouped and sorted view over the current model's supplies. It is rebuilt by
    /// SetupProductionRunModelAsync and refreshed after in-place edits to SortOrder, IsNext or the
    /// supply collection; callers use ?. because it is null before the first setup.
    /// </summary>
    [ObservableProperty]
    private ListCollectionView productionRunSuppliesView = default!;

    /// <summary>
    /// Selected product. Changing it, or a property change on the selected product itself,
    /// re-evaluates the four product commands.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RemoveOrFinishProductCommand))]
    [NotifyCanExecuteChangedFor(nameof(StartProductionCommand))]
    [NotifyCanExecuteChangedFor(nameof(PauseProductionCommand))]
    [NotifyCanExecuteChangedFor(nameof(PrintPackagingLabelCommand))]
    private ProductionRunProductModel? selectedProductionRunProduct;

    /// <summary>
    /// Selected supply. Changing it, or a property change on the selected supply itself,
    /// re-evaluates the four supply commands.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RemoveSupplyCommand))]
    [NotifyCanExecuteChangedFor(nameof(MoveUpSupplyCommand))]
    [NotifyCanExecuteChangedFor(nameof(MoveDownSupplyCommand))]
    [NotifyCanExecuteChangedFor(nameof(ActivateSupplyCommand))]
    private ProductionRunSupplyModel? selectedProductionRunSupply;

    /// <summary>
    /// Index of the visible tab; HandleTextInputAsync drops every scan unless it is 2.
    /// </summary>
    [ObservableProperty]
    private int selectedTabIndex;

    /// <summary>
    /// Ids of products whose necessary replenishments are in place, as last computed by
    /// RefreshReplenishments; SetupProductionRunModelAsync also reads it to seed a freshly built
    /// model.
    /// </summary>
    [ObservableProperty]
    private HashSet<Guid> productionRunProductsWithReplenishments = new();

    #region PropertyChanged Handlers
    /// <summary>
    /// Generated hook that runs when the property is set to a different instance.
    /// RefreshReplenishments always assigns a new HashSet, so every recalculation reaches this
    /// hook. Products without an Id keep their current flag.
    /// </summary>
    partial void OnProductionRunProductsWithReplenishmentsChanged(
        HashSet<Guid> oldValue,
        HashSet<Guid> newValue)
    {
        // Update the HasReplenishments property on each ProductionRunProductModel
        foreach (var product in ProductionRunModel.ProductionRunProducts)
        {
            if (product.Id.HasValue)
            {
                product.HasReplenishments = newValue.Contains(product.Id.Value);
            }
        }
    }
    #endregion

    // === Constructor ===
    public ProductionRunViewModel(
        IDocumentService documentService,
        IDocumentStatusService documentStatusService,
        IDocumentTypeService documentTypeService,
        DocumentPrintingService documentPrintingService,
        IEggGraderService eggGraderService,
        IEggGraderProductService eggGraderProductService,
        IEggProductionSystemService eggProductionSystemService,
        IHandlingUnitService handlingUnitService,
        IInventoryService inventoryService,
        ILogger<ProductionRunViewModel> logger,
        ILotService lotService,
        ILocationService locationService,
        IMessageDialogService messageDialogService,
        IProductService productService,
        ProductionReplenishmentService productionReplenishmentService,
        IProductionBatchService productionBatchService,
        IProductionRunService productionRunService,
        IProductionRunStatusService productionRunStatusService,
        IProductionRunSupplyStatusService productionRunSupplyStatusService,
        IProductionStateService productionStateService,
        ISequenceCounterService sequenceCounterService,
        ISeriesService seriesService,
        StockMovementHelperService stockMovementHelperService,
        ITerminalService terminalService,
        IToastManager toastManager,
        ITradeLotService tradeLotService,
        IEntityEventStore entityEventStore,
        SessionManager sessionManager,
        IUIThreadHelper uiThreadHelper)
    {
        _documentService = documentService;
        _documentStatusService = documentStatusService;
        _documentTypeService = documentTypeService;
        _documentPrintingService = documentPrintingService;
        _eggGraderService = eggGraderService;
        _eggGraderProductService = eggGraderProductService;
        _eggProductionSystemService = eggProductionSystemService;
        _handlingUnitService = handlingUnitService;
        _inventoryService = inventoryService;
        _logger = logger;
        _lotService = lotService;
        _locationService = locationService;
        _messageDialogService = messageDialogService;
        _productService = productService;
        _productionReplenishmentService = productionReplenishmentService;
        _productionBatchService = productionBatchService;
        _productionRunService = productionRunService;
        _productionRunStatusService = productionRunStatusService;
        _productionRunSupplyStatusService = productionRunSupplyStatusService;
        _productionStateService = productionStateService;
        _sequenceCounterService = sequenceCounterService;
        _seriesService = seriesService;
        _stockMovementHelperService = stockMovementHelperService;
        _terminalService = terminalService;
        _toastManager = toastManager;
        _tradeLotService = tradeLotService;
        _entityEventStore = entityEventStore;
        _sessionManager = sessionManager;
        _uiThreadHelper = uiThreadHelper;

        // leading: false means the first call of a burst does not run at once; with trailing: true
        // only the final call of a burst is executed after the wait.
        _refreshReplenishmentsDebounced = Debouncer.Debounce(
            () => RefreshReplenishments(),
            wait: TimeSpan.FromMilliseconds(200),
            leading: false,
            trailing: true);

        // Create ListCollectionViews
        ReplenishmentsView = new ListCollectionView(Replenishments);
        // Rows are grouped first by whether their replenishment is required, then by the
        // replenishment itself, so a placeholder row still appears under its own replenishment's
        // heading.
        ReplenishmentsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent.IsRequired"));
        ReplenishmentsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent"));
        ConsumablesView = new ListCollectionView(Consumables);
        // Consumable rows are grouped under the name of the equipment they belong to.
        ConsumablesView.GroupDescriptions.Add(new PropertyGroupDescription("EggGraderEquipment.Name"));

        // Subscribe to external events
        _disposables.Add(_entityEventStore.RegisterHandler<EntityCreatedEvent<EggGrader>>(
            eventMessage =>
            {
                // Fires for any created EggGrader, not only this terminal's; RefreshEggGraderAsync
                // always reloads the terminal's own grader by its stored Id. The task is not
                // awaited here; LogExceptions records its failure.
                RefreshEggGraderAsync().LogExceptions(_logger, nameof(RefreshEggGraderAsync));
            }));

        _disposables.Add(_entityEventStore.RegisterHandler<EntityCreatedEvent<Document>>(
            eventMessage =>
            {
                // Any created document schedules a debounced recalculation, because stock
                // movements change replenishments; a burst of saves within 200 ms yields one
                // recalculation.
                RefreshReplenishmentsDebounced().LogExceptions(_logger, nameof(RefreshReplenishmentsDebounced));
            }));

        _disposables.Add(_entityEventStore.RegisterHandler<EntityUpdatedEvent<Document>>(
            eventMessage =>
            {
                // Updated documents are handled the same way as created ones, through the same
                // debounced refresh.
                RefreshReplenishmentsDebounced().LogExceptions(_logger, nameof(RefreshReplenishmentsDebounced));
            }));

        _disposables.Add(_entityEventStore.RegisterHandler<EntityUpdatedEvent<ProductionRun>>(
            eventMessage =>
            {
                if (ProductionRunModel == null)
                {
                    return;
                }

                Guid? eventId = eventMessage.Entity.Id;
                Guid? currentId = ProductionRunModel.Id;

                // Events for other runs are ignored. If both Ids are null, lifted nullable
                // equality treats them as equal, but RefreshProductionRunAsync then returns at
                // once because the model has no Id.
                if (eventId != currentId)
                {
                    return;
                }

                // Goes through RequestProductionRunRefresh, so events caused by this view model's
                // own saves are deferred until the save's suppression scope closes instead of
                // reloading mid-operation.
                RequestProductionRunRefresh();
            }));
    }

    /// <summary>
    /// Startup entry point. Any loading failure is logged and shown in an error dialog instead of
    /// propagating, and whatever state was reached before the failure stays in place.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        try
        {
            await LoadDataAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao inicializar ProductionRunViewModel");
            _messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro Interno", MessageDialogButton.Close, MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// Order matters: RefreshTerminal must set _terminal before RefreshData runs.
    /// RefreshEggGraderAsync returns without loading anything when _terminal is null, and then the
    /// grader check below would throw.
    /// </summary>
    private async Task LoadDataAsync()
    {
        await RefreshTerminal();
        await RefreshData();
        if (EggGrader?.Id == null)
        {
            throw new Exception("Classificadora não definida no terminal");
        }

        var unfinishedProductionRun = await _productionRunService.FindUnfinishedByEggGraderIdAsync(EggGrader.Id.Value);
        if (unfinishedProductionRun == null)
        {
            await PrepareNewProductionRunAsync();
        }
        else
        {
            await LoadProductionRunAsync(unfinishedProductionRun.Id!.Value);

            // Only the calendar day is compared. For example, a run dated yesterday is first
            // loaded, then finished and replaced by a new draft dated today; a run dated today is
            // simply resumed.
            if (unfinishedProductionRun.Date.Date < DateTime.Today)
            {
                await FinishAndStartNewAsync();
            }
        }
    }

    /// <summary>
    /// Sets the loaded run to "finished", saves it, and only then prepares a new draft run, so the
    /// old run's final status is persisted before the bound model is replaced. Does nothing when
    /// there is no model.
    /// </summary>
    private async Task FinishAndStartNewAsync()
    {
        if (ProductionRunModel == null)
        {
            return;
        }

        ProductionRunModel.ProductionRunStatus = _productionRunStatuses.First(ps => ps.Code == "finished");
        await SaveAsync();

        await PrepareNewProductionRunAsync();
    }

    /// <summary>
    /// Opens a suppression scope, and disposing it decrements the counter. Only the disposal that
    /// brings the counter back to 0 checks the pending flag. For example, ActivateSupply's scope
    /// raises the count to 1 and the SaveAsync inside it to 2; the inner disposal returns to 1
    /// without refreshing, and the outer one reaches 0 and reloads once if an event was deferred.
    /// </summary>
    private IDisposable SuppressExternalRefresh()
    {
        System.Threading.Interlocked.Increment(ref _suppressRefreshCount);
        return new DisposableAction(() =>
        {
            if (System.Threading.Interlocked.Decrement(ref _suppressRefreshCount) == 0)
            {
                if (System.Threading.Interlocked.Exchange(ref _refreshPending, 0) == 1)
                {
                    RequestProductionRunRefresh();
                }
            }
        });
    }

    /// <summary>
    /// During suppression it only records that a refresh is owed. Otherwise it starts
    /// RefreshProductionRunAsync without awaiting it and logs any exception, including the
    /// OperationCanceledException a superseded refresh can throw.
    /// </summary>
    private void RequestProductionRunRefresh()
    {
        if (System.Threading.Volatile.Read(ref _suppressRefreshCount) > 0)
        {
            System.Threading.Interlocked.Exchange(ref _refreshPending, 1);
            return;
        }

        RefreshProductionRunAsync().LogExceptions(_logger, nameof(RefreshProductionRunAsync));
    }

    /// <summary>
    /// Outermost path: waits for the gate (cancellable through ct), sets the depth to 1, sets
    /// IsBusy on the UI thread and runs the action. In finally it clears IsBusy, resets the depth
    /// and releases the gate, even when the action throws, so a failed command never leaves the
    /// gate held.
    /// </summary>
    private async Task ExecuteExclusiveAsync(
        Func<System.Threading.CancellationToken, Task> action,
        System.Threading.CancellationToken ct)
    {
        // Nested path: a call already inside an exclusive action in this async flow only tracks
        // depth and runs the action directly, leaving the gate and IsBusy to the outer call;
        // SaveAsync inside ActivateSupply takes this path.
        if (_exclusiveDepth.Value > 0)
        {
            _exclusiveDepth.Value++;
            try
            {
                await action(ct);
            }
            finally
            {
                _exclusiveDepth.Value--;
            }

            return;
        }

        // If ct is cancelled while waiting, WaitAsync throws before the gate is taken and before
        // the try block, so the finally that releases the gate is not entered.
        await _operationGate.WaitAsync(ct);
        // Set after acquiring the gate and before running the action, so every await inside the
        // action inherits depth 1 through AsyncLocal.
        _exclusiveDepth.Value = 1;
        await _uiThreadHelper.RunOnUIThreadAsync(() =>
        {
            IsBusy = true;
            return Task.CompletedTask;
        });
        try
        {
            await action(ct);
        }
        finally
        {
            await _uiThreadHelper.RunOnUIThreadAsync(() =>
            {
                IsBusy = false;
                return Task.CompletedTask;
            });
            _exclusiveDepth.Value = 0;
            _operationGate.Release();
        }
    }

    #region Refresh Methods
    /// <summary>
    /// Loads the session's terminal with its series, locations, grader and the grader's packing
    /// center location. Throws when the session has no terminal, the terminal is not found or it
    /// has no grader. The terminal must also have SeriesId and LocationId, because their .Value is
    /// read directly.
    /// </summary>
    protected async Task RefreshTerminal()
    {
        if (_sessionManager.TerminalId == null)
        {
            throw new InvalidOperationException("Sessão sem terminal");
        }

        string[] includes = { nameof(Terminal.Series), nameof(Terminal.Location), nameof(Terminal.ComponentLocation), nameof(Terminal.FinishedProductLocation), nameof(Terminal.EggGrader), $"{nameof(Terminal.EggGrader)}.{nameof(EggGrader.PackingCenterLocation)}" };
        _terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId.Value, includes);
        if (_terminal == null)
        {
            throw new Exception("Terminal não encontrado");
        }

        if (_terminal.EggGrader == null)
        {
            throw new Exception("Terminal sem classificadora definida");
        }

        _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId!.Value);
        _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId!.Value);
        // Climbs exactly one level: a location with a parent is replaced by that parent, even if
        // the parent has a parent of its own.
        if (_terminalBuilding.ParentId != null)
        {
            _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId.Value);
        }
    }

    /// <summary>
    /// The seven loads run concurrently, and each writes its own field or collection, so they share
    /// no state; the grader load still depends on RefreshTerminal having run earlier.
    /// </summary>
    protected async Task RefreshData()
    {
        await Task.WhenAll(
            RefreshEggGraderAsync(),
            RefreshDocumentStatusesAsync(),
            RefreshDocumentTypesAsync(),
            RefreshEggProductionSystems(),
            RefreshProductionRunStatusesAsync(),
            RefreshProductionRunSupplyStatusesAsync(),
            RefreshProductionStatesAsync());
    }


    /// <summary>
    /// Returns without change when no terminal or grader Id is known. The fetch runs on the calling
    /// thread and the bound property is set on the UI thread; a null result clears EggGrader.
    /// </summary>
    protected async Task RefreshEggGraderAsync()
    {
        if (_terminal?.EggGraderId == null)
        {
            return;
        }

        EggGrader? eggGrader = await _eggGraderService.FindByIdAsync(_terminal.EggGraderId.Value, EggGraderUtil.EditIncludes);
        _uiThreadHelper.RunOnUIThread(() => { EggGrader = eggGrader == null ? null : new EggGraderModel(eggGrader); });
    }

    protected async Task RefreshDocumentStatusesAsync()
    {
        _documentStatuses = await _documentStatusService.GetAllAsync();
    }

    protected async Task RefreshDocumentTypesAsync()
    {
        _documentTypes = await _documentTypeService.GetAllAsync();
    }

    protected async Task RefreshEggProductionSystems()
    {
        var systems = await _eggProductionSystemService.GetAllAsync();
        _uiThreadHelper.RunOnUIThread(() => {
            EggProductionSystems.Clear();
            foreach (var s in systems)
            {
                EggProductionSystems.Add(s);
            }
        });
    }

    protected async Task RefreshProductionRunStatusesAsync()
    {
        _productionRunStatuses = await _productionRunStatusService.GetAllAsync();
    }

    protected async Task RefreshProductionRunSupplyStatusesAsync()
    {
        _productionRunSupplyStatuses = await _productionRunSupplyStatusService.GetAllAsync();
    }

    protected async Task RefreshProductionStatesAsync()
    {
        _productionStates = await _productionStateService.GetAllAsync();
    }

    /// <summary>
    /// Only the status code "in_progress" counts as running; a missing model, a missing status or
    /// any other code gives false.
    /// </summary>
    private void RefreshIsRunning()
    {
        IsRunning = ProductionRunModel?.ProductionRunStatus?.Code == "in_progress";
    }
    #endregion

    #region Production Run Management
    /// <summary>
    /// Throws ProductionRunNotFoundException when the Id no longer resolves; otherwise rebuilds the
    /// bound model from the run loaded with ProductionRunUtil.Includes.
    /// </summary>
    private async Task LoadProductionRunAsync(Guid productionRunId)
    {
        ProductionRun? productionRun = await _productionRunService.FindByIdAsync(productionRunId, ProductionRunUtil.Includes);
        if (productionRun == null)
        {
            throw new ProductionRunNotFoundException();
        }

        await SetupProductionRunModelAsync(productionRun);
    }

    /// <summary>
    /// Replaces the bound model; every command that receives an updated run from the service ends
    /// here. On the UI thread it detaches handlers from the outgoing model, builds and seeds the
    /// new one, binds it, builds new views and subscribes. Afterwards it recalculates
    /// replenishments and consumables against the new model.
    /// </summary>
    private async Task SetupProductionRunModelAsync(ProductionRun productionRun)
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            // Detaching first stops the outgoing model's later property changes from re-evaluating
            // commands or IsRunning against a model that is no longer shown.
            if (ProductionRunModel != null)
            {
                ProductionRunModel.ProductionRunProductPropertyChanged -= ProductionRunModel_ProductionRunProductPropertyChanged;
                ProductionRunModel.ProductionRunSupplyPropertyChanged -= ProductionRunModel_ProductionRunSupplyPropertyChanged;
                ProductionRunModel.PropertyChanged -= ProductionRunModel_PropertyChanged;
            }

            // Create new ProductionRunModel
            ProductionRunModel productionRunModel = new(productionRun);

            // Load replenishment status for each product
            foreach (var productModel in productionRunModel.ProductionRunProducts)
            {
                // Seeds flags from the last computed set. That set's changed hook fires only when
                // a new set is assigned, so without this step the new products would show no
                // replenishments until RefreshReplenishments finishes.
                if (productModel.Id.HasValue)
                {
                    productModel.HasReplenishments = ProductionRunProductsWithReplenishments.Contains(productModel.Id.Value);
                }
            }

            // Assigned before the views are built, so the views wrap the new model's collections
            // rather than the old ones.
            ProductionRunModel = productionRunModel;

            ProductionRunProductsView = new ListCollectionView(ProductionRunModel.ActiveProductionRunProducts);
            // Products sort by StateSortOrder descending, then by earlier StartDate first among
            // products with the same value.
            ProductionRunProductsView.SortDescriptions.Add(new SortDescription(nameof(ProductionRunProductModel.StateSortOrder), ListSortDirection.Descending));
            ProductionRunProductsView.SortDescriptions.Add(new SortDescription(nameof(ProductionRunProductModel.StartDate), ListSortDirection.Ascending));

            ProductionRunSuppliesView = new ListCollectionView(ProductionRunModel.ProductionRunSupplies);
            // IsNext ascending lists current supplies (false) before queued next ones (true), then
            // by SortOrder. Grouping is by ScopeGroupLabel, then IsNext, then supply status, with
            // the status selector keyed by the status Id.
            ProductionRunSuppliesView.SortDescriptions.Add(new SortDescription(nameof(ProductionRunSupplyModel.IsNext), ListSortDirection.Ascending));
            ProductionRunSuppliesView.SortDescriptions.Add(new SortDescription(nameof(ProductionRunSupplyModel.SortOrder), ListSortDirection.Ascending));
            ProductionRunSuppliesView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ProductionRunSupplyModel.ScopeGroupLabel)));
            ProductionRunSuppliesView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ProductionRunSupplyModel.IsNext)));
            ProductionRunSuppliesView.GroupDescriptions.Add(new ObjectByKeyGroupDescription<ProductionRunSupplyModel, ProductionRunSupplyStatus, Guid?>(item => item.ProductionRunSupplyStatus, item => item!.Id));

            ProductionRunModel.PropertyChanged += ProductionRunModel_PropertyChanged;
            ProductionRunModel.ProductionRunProductPropertyChanged += ProductionRunModel_ProductionRunProductPropertyChanged;
            ProductionRunModel.ProductionRunSupplyPropertyChanged += ProductionRunModel_ProductionRunSupplyPropertyChanged;

            // Recomputed here because the new model's status may differ, and the PropertyChanged
            // handler was not yet attached when that status was set.
            RefreshIsRunning();
        });

        // Runs after the UI-thread block, so the calculation sees the model that was just bound.
        await RefreshReplenishments();

        RefreshConsumables();
    }

    /// <summary>
    /// Reacts only to EggGrader and ProductionRunStatus changes. It is marshalled to the UI thread
    /// because model changes can come from background continuations.
    /// </summary>
    private void ProductionRunModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _uiThreadHelper.RunOnUIThread(() =>
        {
            switch (e.PropertyName)
            {
                case nameof(ProductionRunModel.EggGrader):
                    ShowEggGraderSettingsCommand.NotifyCanExecuteChanged();
                    break;
                case nameof(ProductionRunModel.ProductionRunStatus):
                    RefreshIsRunning();
                    break;
            }
        });
    }

    /// <summary>
    /// Only changes on the selected product are relevant, since the four commands' CanExecute
    /// methods read only SelectedProductionRunProduct; changes on other products are ignored.
    /// </summary>
    private void ProductionRunModel_ProductionRunProductPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _uiThreadHelper.RunOnUIThread(() =>
        {
            if (sender is not ProductionRunProductModel productModel)
            {
                return;
            }

            if (productModel != SelectedProductionRunProduct)
            {
                return;
            }

            StartProductionCommand.NotifyCanExecuteChanged();
            PauseProductionCommand.NotifyCanExecuteChanged();
            RemoveOrFinishProductCommand.NotifyCanExecuteChanged();
            PrintPackagingLabelCommand.NotifyCanExecuteChanged();
        });
    }

    /// <summary>
    /// Only changes on the selected supply are relevant, since the four supply commands' CanExecute
    /// methods read only SelectedProductionRunSupply.
    /// </summary>
    private void ProductionRunModel_ProductionRunSupplyPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _uiThreadHelper.RunOnUIThread(() =>
        {
            if (sender is not ProductionRunSupplyModel supplyModel)
            {
                return;
            }

            if (supplyModel != SelectedProductionRunSupply)
            {
                return;
            }

            RemoveSupplyCommand.NotifyCanExecuteChanged();
            MoveUpSupplyCommand.NotifyCanExecuteChanged();
            MoveDownSupplyCommand.NotifyCanExecuteChanged();
            ActivateSupplyCommand.NotifyCanExecuteChanged();
        });
    }

    /// <summary>
    /// Reloads the current run from the service, rebuilds the model and restores the selection by
    /// Id. Returns early when the model has no Id yet.
    /// </summary>
    protected async Task RefreshProductionRunAsync()
    {
        if (ProductionRunModel.Id == null)
        {
            return;
        }
        CancellationTokenSource cts = new();
        // Atomically installs this call's token source and cancels the previous call's, so when
        // events trigger several refreshes, an older call still waiting for the gate or its fetch
        // stops at its next cancellation check.
        System.Threading.CancellationTokenSource? previousCts = System.Threading.Interlocked.Exchange(ref _refreshCts, cts);
        previousCts?.Cancel();
        previousCts?.Dispose();

        System.Threading.CancellationToken ct = cts.Token;

        // ✅ capture BEFORE async work to avoid persisting refresh-driven selection changes
        Guid? selectedProductionRunSupplyId = SelectedProductionRunSupply?.Id;
        Guid? selectedProductionRunProductId = SelectedProductionRunProduct?.Id;
        Guid id = ProductionRunModel.Id.Value;

        using IDisposable _ = SuppressExternalRefresh();

        // The whole method also holds a suppression scope, so run-updated events raised during the
        // reload are deferred and cause at most one further reload when the scope closes.
        await ExecuteExclusiveAsync(async token =>
        {
            // The checks before the fetch and before the setup let a superseded refresh stop
            // before it replaces the bound model with older data.
            token.ThrowIfCancellationRequested();
            ProductionRun? productionRun = await _productionRunService.FindByIdAsync(id, ProductionRunUtil.Includes);
            if (productionRun == null)
            {
                throw new ProductionRunNotFoundException();
            }

            token.ThrowIfCancellationRequested();
            await SetupProductionRunModelAsync(productionRun);
            // The selection is restored by Id because the model now holds new instances; an Id
            // that is no longer present leaves that selection null.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                SelectedProductionRunSupply = selectedProductionRunSupplyId == null
                    ? null
                    : ProductionRunModel.ProductionRunSupplies.FirstOrDefault(x => x.Id == selectedProductionRunSupplyId);

                SelectedProductionRunProduct = selectedProductionRunProductId == null
                    ? null
                    : ProductionRunModel.ProductionRunProducts.FirstOrDefault(x => x.Id == selectedProductionRunProductId);
            });
        }, ct);
    }

    /// <summary>
    /// Creates and persists a new draft run dated today for the terminal's grader, with the
    /// terminal's component location as origin and its finished-product location as destination. It
    /// then loads the run back by Id, so the model carries the saved state with includes. Throws
    /// when the grader has no Id.
    /// </summary>
    private async Task PrepareNewProductionRunAsync()
    {
        if (EggGrader?.Id == null)
        {
            throw new Exception("Classificadora não definida no terminal");
        }

        ProductionRun productionRun = new()
        {
            Date = DateTime.Today,
            StartDateTime = DateTime.Now,
            EggGrader = EggGrader.GetEntity(),
            PackingCenterLocation = EggGrader.PackingCenterLocation,
            ProductionRunStatus = _productionRunStatuses.First(ps => ps.Code == "draft"),
            OriginLocation = _terminal!.ComponentLocation,
            DestinationLocation = _terminal.FinishedProductLocation,
            ProductionBatches = new(),
        };

        // SaveEntityAsync returns the service's saved entity, whose Id the load below requires.
        productionRun = await SaveEntityAsync(productionRun);

        await LoadProductionRunAsync(productionRun.Id!.Value);

        // After the load, stock listed in replenishment lines is moved back toward where it came
        // from; replenishments and consumables are then recalculated so the lists reflect those
        // moves.
        await ReturnAllReplenishments();
        await RefreshReplenishments();
        RefreshConsumables();
    }

    /// <summary>
    /// Lot numbering is delegated to the sequence counter service, keyed by production date.
    /// </summary>
    protected async Task<long> GetNextSequenceNumber(DateTime productionDate)
    {
        return await _sequenceCounterService.AllocateNextLotNumberAsync(productionDate);
    }

    /// <summary>
    /// Builds "LP-", the date as yyyyMMdd and "-" plus the sequence. The invariant culture keeps
    /// digits and calendar independent of the UI culture. The sequence is not padded, so sequence 7
    /// gives a code ending in "-7".
    /// </summary>
    protected string GenerateProductionLotCode(DateTime productionDate, Location packingCenterLocation, long sequence)
    {
        string datePart = productionDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        return $"LP-{datePart}-{sequence}";
    }
    #endregion

    #region Commands - Production Run

    /// <summary>
    /// Opens the plan-map dialog modally for the production system of the first current batch, or
    /// with null when there is no current batch.
    /// </summary>
    [RelayCommand]
    public async Task ShowProductionPlanMap()
    {
        ProductionPlanMapDialog dialog = new(new ProductionPlanMapViewModel(ProductionRunModel.CurrentProductionBatches.FirstOrDefault()?.EggProductionSystem));
        dialog.ShowDialog();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Opens the grader settings dialog modally for the run's grader; does nothing when the grader
    /// or its Id is missing.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanShowEggGraderSettings))]
    public async Task ShowEggGraderSettings()
    {
        Guid? eggGraderId = ProductionRunModel.EggGrader?.Id;
        if (eggGraderId == null)
        {
            return;
        }

        EggGraderSettingsDialog dialog = new(eggGraderId.Value);
        dialog.ShowDialog();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Enabled only when the run has a grader with an Id; a model replacement or a change to the
    /// model's EggGrader re-evaluates it.
    /// </summary>
    protected bool CanShowEggGraderSettings()
    {
        if (ProductionRunModel.EggGrader == null)
        {
            return false;
        }
        if (ProductionRunModel.EggGrader.Id == null)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Commands - Production Run Product

    /// <summary>
    /// Schedules the debounced refresh and awaits the task that Invoke returns; when Invoke returns
    /// null, the await completes at once.
    /// </summary>
    private async Task RefreshReplenishmentsDebounced()
    {
        await (_refreshReplenishmentsDebounced.Invoke() ?? Task.CompletedTask);
    }

    /// <summary>
    /// Works in three steps: promote pending packagings, rebuild the replenishment rows, then
    /// recompute which products have their replenishments. The service is called once per product,
    /// one product at a time.
    /// </summary>
    private async Task RefreshReplenishments()
    {
        var hasChanges = false;

        // For each product, check if we should apply the next product packaging to the product packaging.
        foreach (ProductionRunProductModel productionRunProduct in ProductionRunModel.ProductionRunProducts)
        {
            // A product with a pending NextProductPackaging switches to it once the service,
            // called with its third argument true, reports the necessary replenishments for that
            // product; the switch runs on the UI thread.
            if (productionRunProduct.Id is { } && productionRunProduct.NextProductPackaging != null)
            {
                var productionRunProductId = productionRunProduct.Id.Value;
                var hasReplenishment = await _productionReplenishmentService.HasNecessaryReplenishmentsAsync(ProductionRunModel, productionRunProductId, true);
                if (hasReplenishment)
                {
                    hasChanges = true;
                    _uiThreadHelper.RunOnUIThread(() =>
                    {
                        productionRunProduct.ProductPackaging = productionRunProduct.NextProductPackaging;
                        productionRunProduct.NextProductPackaging = null;
                    });
                }
            }
        }

        // When any packaging was promoted, the run is saved and the method returns without
        // rebuilding the rows or the flags in this pass.
        if (hasChanges)
        {
            await SaveAsync();
            return;
        }

        // Recalculated from the current model, so it reflects both its products and its supplies.
        List<ProductionReplenishmentModel> replenishments = await _productionReplenishmentService.CalculateReplenishmentsAsync(ProductionRunModel);
        _uiThreadHelper.RunOnUIThread(() =>
        {
            Replenishments.Clear();
            foreach (ProductionReplenishmentModel r in replenishments)
            {
                // A replenishment without lines still gets one placeholder row with only Parent
                // set, so it appears in the grouped view and Start can still check its stock.
                if (r.Lines.Count == 0)
                {
                    ProductionReplenishmentLineModel newLine = new() { Parent = r };
                    Replenishments.Add(newLine);
                }
                else
                {
                    foreach (ProductionReplenishmentLineModel line in r.Lines)
                    {
                        Replenishments.Add(line);
                    }
                }
            }

            ReplenishmentsView.Refresh();
        });

        // Update replenishment status for each product to enable/disable start/play buttons
        HashSet<Guid> productsWithReplenishments = new();
        // Every product with an Id is checked with the two-argument call, and the set collects
        // those reported true; products without an Id are skipped.
        foreach (var product in ProductionRunModel.ProductionRunProducts)
        {
            if (product.Id.HasValue)
            {
                var productId = product.Id.Value;
                var hasReplenishment = await _productionReplenishmentService.HasNecessaryReplenishmentsAsync(ProductionRunModel, productId);
                if (hasReplenishment)
                {
                    productsWithReplenishments.Add(productId);
                }
            }
        }

        // Assigning a new set instead of mutating the old one makes the generated setter see a
        // different instance, which fires OnProductionRunProductsWithReplenishmentsChanged and
        // pushes the flags onto the products.
        _uiThreadHelper.RunOnUIThread(() => { ProductionRunProductsWithReplenishments = productsWithReplenishments; });
    }

    /// <summary>
    /// Builds one row per consumable of each equipment on the run's grader, carrying equipment,
    /// product and zone. A missing grader, equipment list or consumable list yields no rows instead
    /// of throwing.
    /// </summary>
    private void RefreshConsumables()
    {
        // Get consumables from all equipment zones in an egg grader
        var equipmentConsumables = (ProductionRunModel?.EggGrader?.EggGraderEquipments ?? new ObservableCollection<EggGraderEquipmentModel>())
            .SelectMany(
                equipment => equipment.EggGraderEquipmentConsumables ?? new ObservableCollection<EggGraderEquipmentConsumableModel>(),
                (equipment, consumable) => new ConsumableModel
                {
                    EggGraderEquipment = equipment.GetEntity(),
                    Product = consumable.Product,
                    Zone = equipment.EggGraderZone,
                    Quantity = 1000,
                    Stock = 1000,
                }).ToList();

        // Update the UI collection on the main thread to avoid threading issues
        _uiThreadHelper.RunOnUIThread(
            () =>
            {
                // The bound collection is rebuilt in place on the UI thread, then the grouped view
                // is refreshed.
                Consumables.Clear();
                foreach (var consumable in equipmentConsumables)
                {
                    Consumables.Add(consumable);
                }

                ConsumablesView.Refresh();
            });
    }

    /// <summary>
    /// Opens the product dialog for a new draft product and, on confirmation, adds it through the
    /// service and rebuilds the model from the returned run. Without a grader nothing happens;
    /// without supplies or supply channels an error dialog shows. Any exception is logged and
    /// shown.
    /// </summary>
    [RelayCommand]
    public async Task AddProduct()
    {
        try
        {
            using IDisposable _ = SuppressExternalRefresh();

            if (ProductionRunModel.EggGrader == null)
            {
                return;
            }

            var infeedChannels = ProductionRunModel.GetSupplyChannels();
            if (ProductionRunModel.ProductionRunSupplies.Count == 0 || infeedChannels.Count == 0)
            {
                _messageDialogService.Show("Configurar Fornecimento primeiro", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }
            
            ProductionRunProduct productionRunProduct = new()
            {
                ProductionState = _productionStates.First(ps => ps.Code == "draft"),
            };
            // The second tuple item, which tells whether to start right after adding, is discarded
            // here.
            var (newProductionRunProductModel, _ /* don't start new */)  = ShowProductionProductDetailDialog(new ProductionRunProductModel(productionRunProduct, ProductionRunModel));
            if (newProductionRunProductModel == null)
            {
                return;
            }

            // Runs under the exclusive gate; the service returns the run with
            // ProductionRunUtil.Includes, so setup has the related data it needs.
            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.AddProductAsync(ProductionRunModel.Id!.Value, newProductionRunProductModel.GetEntity(), ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao adicionar produto");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    /// <summary>
    /// Only draft products can be removed; for any other state the thrown exception is caught below
    /// and shown as an error dialog.
    /// </summary>
    private async Task RemoveProductAsync(ProductionRunProductModel productionRunProduct)
    {
        try
        {
            if (productionRunProduct.ProductionState.Code != "draft")
            {
                throw new Exception("Só é possivel remover produtos em rascunho");
            }

            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.RemoveProductAsync(ProductionRunModel.Id!.Value, productionRunProduct.Id!.Value, ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao remover produto");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    /// <summary>
    /// The opposite of removal: only products that are not draft can be finished; the service
    /// finishes the product and returns the updated run.
    /// </summary>
    private async Task FinishProductAsync(ProductionRunProductModel productionRunProduct)
    {
        try
        {
            using IDisposable _ = SuppressExternalRefresh();

            if (productionRunProduct.ProductionState.Code == "draft")
            {
                throw new Exception("Produto em rascunho");
            }

            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.FinishProductAsync(ProductionRunModel.Id!.Value, productionRunProduct.Id!.Value, ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao remover produto");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    /// <summary>
    /// One command for two actions: a draft product is removed, and a product in any other state is
    /// finished.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanRemoveOrFinishProduct))]
    private async Task RemoveOrFinishProduct()
    {
        if (SelectedProductionRunProduct == null)
        {
            return;
        }

        if (SelectedProductionRunProduct.ProductionState.Code == "draft")
        {
            await RemoveProductAsync(SelectedProductionRunProduct);
        }
        else
        {
            await FinishProductAsync(SelectedProductionRunProduct);
        }
    }

    /// <summary>
    /// Enabled only for a selected product whose CanFinish is true; that flag gates the removal of
    /// draft products as well.
    /// </summary>
    private bool CanRemoveOrFinishProduct()
    {
        if (SelectedProductionRunProduct == null)
        {
            return false;
        }

        if (!SelectedProductionRunProduct.CanFinish)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Before calling the service, checks that the selected product can start, that its supply
    /// exists and has an active batch, and that its necessary replenishments are present; each
    /// failure shows a dialog and stops.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanStartProduction))]
    private async Task StartProduction()
    {
        try
        {
            using IDisposable _ = SuppressExternalRefresh();

            if (SelectedProductionRunProduct == null)
            {
                return;
            }

            if (!SelectedProductionRunProduct.CanStart)
            {
                return;
            }

            var supply = ProductionRunModel.GetSupplyForProduct(SelectedProductionRunProduct);
            if (supply == null)
            {
                _messageDialogService.Show("Fornecimento não encontrado", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }
            if (supply.ActiveProductionBatch == null)
            {
                _messageDialogService.Show("Nenhum lote de produção ativo", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }

            var hasReplenishment = await _productionReplenishmentService.HasNecessaryReplenishmentsAsync(ProductionRunModel, SelectedProductionRunProduct.Id);
            if (!hasReplenishment)
            {
                _messageDialogService.Show("Fornecimento insuficiente para iniciar produção", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }

            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.StartProductAsync(ProductionRunModel.Id!.Value, SelectedProductionRunProduct.Id!.Value, ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao iniciar produto");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    /// <summary>
    /// Checks only the selection and CanStart; supply, active batch and replenishments are checked
    /// when the command executes.
    /// </summary>
    private bool CanStartProduction()
    {
        if (SelectedProductionRunProduct == null)
        {
            return false;
        }

        if (!SelectedProductionRunProduct.CanStart)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// CanPause is checked both in CanExecute and again when the command runs, since the product's
    /// state can change between the two.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanPauseProduction))]
    private async Task PauseProduction()
    {
        try
        {
            using IDisposable _ = SuppressExternalRefresh();

            if (SelectedProductionRunProduct == null)
            {
                return;
            }

            if (!SelectedProductionRunProduct.CanPause)
            {
                return;
            }

            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.PauseProductAsync(ProductionRunModel.Id!.Value, SelectedProductionRunProduct.Id!.Value, ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao pausar produto");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    private bool CanPauseProduction()
    {
        if (SelectedProductionRunProduct == null)
        {
            return false;
        }

        if (!SelectedProductionRunProduct.CanPause)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Collects the dialog inputs: the product Ids already in the active run, including the edited
    /// product itself, and the lanes used by other active products. For example, with A on lanes
    /// {1,2} and B on {3}, editing A passes {3} and adding a new product passes {1,2,3}. Returns
    /// (null, false) on a missing grader, missing supplies or channels, cancel or no result;
    /// otherwise the result and its Start flag.
    /// </summary>
    private (ProductionRunProductModel? ProductModel, bool StartAfterAdd) ShowProductionProductDetailDialog(ProductionRunProductModel productionRunProductModel)
    {
        if (ProductionRunModel.EggGrader == null)
        {
            return (null, false);
        }

        var infeedChannels = ProductionRunModel.GetSupplyChannels();
        if (ProductionRunModel.ProductionRunSupplies.Count == 0 || infeedChannels.Count == 0)
        {
            _messageDialogService.Show("Configurar Fornecimento primeiro", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
            return (null, false);
        }

        // Build list of selected product IDs from active production run
        List<Guid> selectedProductIds = ProductionRunModel
            .ActiveProductionRunProducts
            .Select(p => p.Product.Id!.Value)
            .Distinct()
            .ToList();

        List<ProductionRunProductModel> activeProducts = ProductionRunModel.ActiveProductionRunProducts.ToList();
        // The product being edited is excluded by Id, so its own lanes are not reported as in use;
        // a new product has no Id and excludes nothing.
        if (productionRunProductModel.Id != null)
        {
            activeProducts = activeProducts.Where(prp => prp.Id != productionRunProductModel.Id).ToList();
        }

        List<int> lanesInUse = activeProducts.SelectMany(prp => prp.Lanes).Distinct().ToList();
        ProductionProductDetailDialog dlg = new(ProductionRunModel.EggGrader.GetEntity(), infeedChannels, lanesInUse, selectedProductIds, productionRunProductModel);
        if (dlg.ShowDialog() != true || dlg.Result == null)
        {
            return (null, false);
        }

        return (dlg.Result, dlg.Start);
    }

    /// <summary>
    /// Edits a clone of the selected product's entity, so cancelling leaves the bound product
    /// unchanged; on confirmation the service updates the product and the model is rebuilt.
    /// Suppression starts only after the dialog closes.
    /// </summary>
    [RelayCommand]
    private async Task EditProduction()
    {
        try
        {
            if (ProductionRunModel.EggGrader == null)
            {
                return;
            }

            if (SelectedProductionRunProduct == null)
            {
                return;
            }

            ProductionRunProduct productionRunProduct = SelectedProductionRunProduct.GetEntity().Clone();
            var (newProductionRunProductModel, _) = ShowProductionProductDetailDialog(new ProductionRunProductModel(productionRunProduct, ProductionRunModel));
            if (newProductionRunProductModel == null)
            {
                return;
            }

            using IDisposable _ = SuppressExternalRefresh();

            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.UpdateProductAsync(ProductionRunModel.Id!.Value, newProductionRunProductModel.GetEntity(), ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao atualizar produto");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    /// <summary>
    /// CanExecute is checked again at execution. A label also needs at least one lane and a current
    /// batch, and that batch must have BestBeforeDate, which is read with .Value.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanPrintPackagingLabel))]
    private async Task PrintPackagingLabel()
    {
        if (!CanPrintPackagingLabel())
        {
            return;
        }

        if (SelectedProductionRunProduct == null)
        {
            return;
        }

        if (SelectedProductionRunProduct.Lanes.Count == 0)
        {
            return;
        }

        ProductionBatchModel? productionBatch = SelectedProductionRunProduct.CurrentProductionBatch;
        if (productionBatch == null)
        {
            return;
        }

        var dialog = new PrintPackagingLabelDialog(SelectedProductionRunProduct);
        dialog.ShowDialog();
        if (dialog.DialogResult != true || !dialog.Result.HasValue)
        {
            return;
        }

            var (printerName, reportFile, copies) = dialog.Result.Value;
            // For example, FreshEggQuantity 6 with a packaging Quantity of 10 prints 60; without
            // packaging it prints 6.
            decimal quantity = SelectedProductionRunProduct.BOM.FreshEggQuantity;
            if (SelectedProductionRunProduct.ProductPackaging != null)
            {
                quantity *= SelectedProductionRunProduct.ProductPackaging.Quantity;
            }

            // The GTIN comes from the packaging when one is set, otherwise from the product;
            // packing center, dates and lot codes come from the current batch.
            PackagingLabelDto packagingLabelDto = new()
            {
                ProductName = SelectedProductionRunProduct.Product.Name,
                PackingCenterCode = productionBatch.PackingCenterLocation.PackingCentreCode!,
                PackingCenterName = productionBatch.PackingCenterLocation.Name,
                EggGradeCode = SelectedProductionRunProduct.Product.EggGrade.Name,
                SizesCode = SelectedProductionRunProduct.Product.GetEggSizeCode()!,
                SizesDescription = SelectedProductionRunProduct.Product.GetEggSizeDescription()!,
                PackingDate = productionBatch.ProductionDate.Date,
                BestBeforeDate = productionBatch.BestBeforeDate!.Value,
                LotCode = productionBatch.BatchCode,
                TradeLotCode = productionBatch.TradeLotCode,
                Quantity = quantity,
                Gtin = SelectedProductionRunProduct.ProductPackaging == null ? SelectedProductionRunProduct.Product.GTIN! : SelectedProductionRunProduct.ProductPackaging.GTIN! 
            };

            await _documentPrintingService.PrintPackagingLabel(packagingLabelDto, printerName, reportFile.Id, copies);
    }

    /// <summary>
    /// Enabled only when the selected product has a state whose code is in the list below; a
    /// missing state or any other code disables printing.
    /// </summary>
    private bool CanPrintPackagingLabel()
    {
        if (SelectedProductionRunProduct == null)
        {
            return false;
        }

        if (SelectedProductionRunProduct.ProductionState == null)
        {
            return false;
        }

        List<string> enabledStates = ["inProgress", "stopped", "finished"]; // Start, Pause or Finish, but not Draft or waiting.
        if (!enabledStates.Contains(SelectedProductionRunProduct.ProductionState.Code))
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Commands - Production Run Supply
    /// <summary>
    /// Adds a new production run supply using the ProductionSupplyDetailDialog.
    /// Creates a new ProductionRunSupply with the first available infeed type and opens
    /// the dialog for the user to configure infeed parameters, target system, and tracks.
    /// </summary>
    [RelayCommand]
    public async Task AddSupply()
    {
        try
        {
            if (ProductionRunModel.EggGrader == null)
            {
                return;
            }

            // Without an accumulator only the Loader infeed is offered; the first type left in the
            // list becomes the new supply's default.
            var infeedTypes = InfeedType.List();
            if (!ProductionRunModel.EggGrader.HasAccumulator)
            {
                infeedTypes = [.. infeedTypes.Where(x => x.Code == InfeedTypeCode.Loader)];
            }

            // Before the dialog opens, every active supply has IsNext cleared on the UI thread.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                foreach (ProductionRunSupplyModel supply in ProductionRunModel.ProductionRunSupplies)
                {
                    if (supply.ProductionRunSupplyStatus.Code == "active")
                    {
                        supply.IsNext = false;
                    }
                }
            });

            EggProductionSystem? preSelectedEggProductionSystem = null;
            // Preselection: single-batch mode uses the system of the first next supply, or else of
            // the first current supply. Concurrent mode without a selection uses a system only
            // when the run has exactly one; otherwise the selected supply's system is used.
            if (ProductionRunModel.MaxConcurrentBatches == 1)
            {
                // Single batch mode - preselect from next or current supplies
                preSelectedEggProductionSystem = ProductionRunModel.GetNextProductionRunSupplies().FirstOrDefault()?.EggProductionSystem;
                if (preSelectedEggProductionSystem == null)
                {
                    preSelectedEggProductionSystem = ProductionRunModel.GetCurrentProductionRunSupplies().FirstOrDefault()?.EggProductionSystem;
                }
            }
            else if (SelectedProductionRunSupply == null)
            {
                // Concurrent mode, no selection - preselect if exactly one egg prod system
                var allProdSystems = ProductionRunModel.GetAllEggProductionSystems();
                if (allProdSystems.Count == 1)
                {
                    preSelectedEggProductionSystem = allProdSystems.First();
                }
            }
            else
            {
                preSelectedEggProductionSystem = SelectedProductionRunSupply.EggProductionSystem;
            }
            ProductionRunSupply prs = new()
            {
                InfeedTypeCode = infeedTypes.FirstOrDefault()?.Code,
                LayDate = DateTime.Today,
                ProductionRunSupplyStatus = _productionRunSupplyStatuses.First(s => s.Code == "waiting"),
            };
            ProductionSupplyDetailDialog dialog = new(new ProductionRunSupplyModel(prs, ProductionRunModel),
                                                     ProductionRunModel.EggGrader.GetEntity(),
                                                     preSelectedEggProductionSystem);

            var dialogResult = dialog.ShowDialog();
            if (dialogResult != true || dialog.Result == null)
            {
                return;
            }

            ProductionRunSupplyModel newSupply = dialog.Result;
            // The scope is the set of lane groups covered by the new supply's tracks; an empty
            // scope throws, which the catch below shows as an error.
            var tracksLaneGroups = ProductionRunModel.GetLaneGroupsForTracks(newSupply.Tracks);
            if (tracksLaneGroups.Count == 0)
            {
                throw new Exception("Erro interno - zonas inválidas");
            }

            // isNext stays false when the scope has no current production system or its current
            // system matches the new supply. When they differ, the supply becomes next, unless a
            // different next system is already queued, in which case it is rejected. For example,
            // with X current and no next, supply Y becomes next; a later Z while Y is queued is
            // refused.
            bool isNext = false;
            List<EggProductionSystem> eggProductionSystems = ProductionRunModel.GetCurrentEggProductionSystemsForScope(tracksLaneGroups);
            if (eggProductionSystems.Count > 0)
            {
                if (eggProductionSystems.Count > 1)
                {
                    throw new Exception("no implemented yet");
                }
                else
                {
                    if (eggProductionSystems.First().Id != newSupply.EggProductionSystem!.Id)
                    {
                        List<EggProductionSystem> nextEggProductionSystems = ProductionRunModel.GetNextEggProductionSystemsForScope(tracksLaneGroups);
                        if (nextEggProductionSystems.Count > 0)
                        {
                            if (nextEggProductionSystems.Count > 1)
                            {
                                throw new Exception("no implemented yet");
                            }
                            else
                            {
                                if (nextEggProductionSystems.First().Id != newSupply.EggProductionSystem!.Id)
                                {
                                    _messageDialogService.Show("Não permitido", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                                    return;
                                }
                            }
                        }

                        isNext = true;
                    }
                }
            }

            newSupply.IsNext = isNext;
            // The supply is appended after the supplies in the same scope with the same IsNext
            // value; with none it gets 1. For example, existing orders 0, 1 and 3 give 4.
            var maxSortOrder = ProductionRunModel.SuppliesInScope(tracksLaneGroups).Where(prs => prs.IsNext == isNext).Select(prs => prs.SortOrder).DefaultIfEmpty(0).Max();
            newSupply.SortOrder = maxSortOrder + 1;
            // Added to the model in memory, then the view is refreshed and SaveAsync persists the
            // whole run, followed by a debounced replenishment recalculation.
            ProductionRunModel.ProductionRunSupplies.Add(newSupply);
            ProductionRunSuppliesView?.Refresh();

            await SaveAsync();
            await RefreshReplenishmentsDebounced();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao adicionar fornecimento");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    /// <summary>
    /// Only waiting supplies can be removed (see CanRemoveSupply); the service removes the supply
    /// and returns the updated run, which replaces the model.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanRemoveSupply))]
    private async Task RemoveSupply()
    {
        if (SelectedProductionRunSupply == null)
        {
            return;
        }

        using IDisposable _ = SuppressExternalRefresh();

        try
        {
            await ExecuteExclusiveAsync(async _ =>
            {
                ProductionRun updatedProductionRun = await _productionRunService.RemoveSupplyAsync(ProductionRunModel.Id!.Value, SelectedProductionRunSupply.Id!.Value, ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao remover fornecimento");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    private bool CanRemoveSupply()
    {
        if (SelectedProductionRunSupply == null)
        {
            return false;
        }

        if (SelectedProductionRunSupply.ProductionRunSupplyStatus?.Code != "waiting")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Renumbers every supply with the same IsNext value as the selection, across all scopes.
    /// Active supplies are pinned at 0 and skipped; the others get 0, 1, 2… in current order, and
    /// the selection swaps with the one before it. For example, A(1), B(2), C(3) with C selected
    /// become A=0, C=1, B=2.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanMoveUpSupply))]
    private async Task MoveUpSupply()
    {
        if (SelectedProductionRunSupply == null)
        {
            return;
        }

        if (SelectedProductionRunSupply.ProductionRunSupplyStatus?.Code != "waiting")
        {
            return;
        }

        var suppliesInScope = ProductionRunModel.ProductionRunSupplies
            .Where(prs => prs.IsNext == SelectedProductionRunSupply.IsNext)
            .OrderBy(prs => prs.ProductionRunSupplyStatus?.Code == "active" ? 0 : 1)
            .ThenBy(prs => prs.SortOrder)
            .ToList();

        var i = 0;
        ProductionRunSupplyModel? previous = null;
        foreach (var supply in suppliesInScope)
        {
            // Active supplies always keep SortOrder == 0 and don't participate in reordering
            if (supply.ProductionRunSupplyStatus?.Code == "active")
            {
                supply.SortOrder = 0;
                continue;
            }

            if (supply == SelectedProductionRunSupply && previous != null)
            {
                supply.SortOrder = previous.SortOrder;
                previous.SortOrder = i;
            }
            else
            {
                supply.SortOrder = i;
            }

            i++;
            previous = supply;
        }

        ProductionRunSuppliesView?.Refresh();
        await SaveAsync();
    }

    /// <summary>
    /// Enabled only for a waiting selection whose SortOrder is above the smallest waiting SortOrder
    /// in its IsNext group; that group always contains the selection, so Min has at least one
    /// value.
    /// </summary>
    private bool CanMoveUpSupply()
    {
        if (SelectedProductionRunSupply == null)
        {
            return false;
        }

        if (SelectedProductionRunSupply.ProductionRunSupplyStatus?.Code != "waiting")
        {
            return false;
        }

        var minSortOrder = ProductionRunModel.ProductionRunSupplies.Where(s => s.IsNext == SelectedProductionRunSupply.IsNext).Where(s => s.ProductionRunSupplyStatus?.Code == "waiting").Min(s => s.SortOrder);
        if (minSortOrder >= SelectedProductionRunSupply.SortOrder)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same renumbering as MoveUpSupply, except that the supply right after the selection takes the
    /// selection's number and the selection takes that supply's index. For example, A(0), B(1),
    /// C(2) with A selected become B=0, A=1, C=2; a selection in last place only gets renumbered.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanMoveDownSupply))]
    private async Task MoveDownSupply()
    {
        if (SelectedProductionRunSupply == null)
        {
            return;
        }

        if (SelectedProductionRunSupply.ProductionRunSupplyStatus?.Code != "waiting")
        {
            return;
        }

        var suppliesInScope = ProductionRunModel.ProductionRunSupplies
            .Where(prs => prs.IsNext == SelectedProductionRunSupply.IsNext)
            .OrderBy(prs => prs.ProductionRunSupplyStatus?.Code == "active" ? 0 : 1)
            .ThenBy(prs => prs.SortOrder)
            .ToList();

        var i = 0;
        ProductionRunSupplyModel? previous = null;
        foreach (var supply in suppliesInScope)
        {
            // Keep active supplies at sortOrder 0 and exclude them from reordering.
            if (supply.ProductionRunSupplyStatus?.Code == "active")
            {
                supply.SortOrder = 0;
                continue;
            }

            if (previous != null && previous == SelectedProductionRunSupply)
            {
                supply.SortOrder = previous.SortOrder;
                previous.SortOrder = i;
            }
            else
            {
                supply.SortOrder = i;
            }

            i++;
            previous = supply;
        }

        ProductionRunSuppliesView?.Refresh();
        await SaveAsync();
    }

    /// <summary>
    /// Enabled only for a waiting selection whose SortOrder is below the largest waiting SortOrder
    /// in its IsNext group, mirroring CanMoveUpSupply.
    /// </summary>
    private bool CanMoveDownSupply()
    {
        if (SelectedProductionRunSupply == null)
        {
            return false;
        }

        if (SelectedProductionRunSupply.ProductionRunSupplyStatus?.Code != "waiting")
        {
            return false;
        }

        var maxSortOrder = ProductionRunModel.ProductionRunSupplies.Where(s => s.IsNext == SelectedProductionRunSupply.IsNext).Where(s => s.ProductionRunSupplyStatus?.Code == "waiting").Max(s => s.SortOrder);
        if (maxSortOrder <= SelectedProductionRunSupply.SortOrder)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Creates and persists a batch from the run's production date and packing center, a lot number
    /// from the sequence counter, a trade lot code that depends on an external producer, and the
    /// supply's system, producer and lay date. The saved batch is reloaded with includes and added
    /// to the in-memory model; the run itself is not saved here.
    /// </summary>
    private async Task<ProductionBatchModel> CreateNewProductionBatch(ProductionRunSupplyModel supplyToActivate)
    {
        var now = DateTime.Now;
        var productionDate = ProductionRunModel.Date;
        var packingCenter = ProductionRunModel.PackingCenterLocation;
        var layDate = supplyToActivate.LayDate;
        // Best-before is the lay date plus 28 days; a supply without a lay date gives no
        // best-before date.
        DateTime? bestBefore = layDate == null ? null : layDate.Value.AddDays(28);
        var isExternal = supplyToActivate.EggProducerTypeCode == EggProducerTypeCode.External;
        // Each call draws a new number from the counter before the batch is saved.
        var lotSequence = await GetNextSequenceNumber(productionDate);
        ProductionBatch productionBatch = new()
        {
            ProductionRunId = ProductionRunModel.Id!,
            ProductionDate = productionDate,
            StartDateTime = now,
            EndDateTime = null,
            BatchCode = GenerateProductionLotCode(productionDate, packingCenter, lotSequence),
            PackingCenterLocation = packingCenter,
            LotSequenceNumber = lotSequence,
            TradeLotCode = TradeLotUtil.GenerateTradeLotCode(productionDate, isExternal),
            EggProductionSystem = supplyToActivate.EggProductionSystem!,
            EggProducerCode = supplyToActivate.EggProducerCode,
            LayDate = layDate,
            BestBeforeDate = bestBefore,
        };
        productionBatch = await _productionBatchService.SaveAsync(productionBatch);

        productionBatch = await _productionBatchService.FindByIdAsync(productionBatch.Id!.Value, ProductionBatchUtil.Includes);

        var productionBatchModel = new ProductionBatchModel(productionBatch!, ProductionRunModel);
        ProductionRunModel.ProductionBatches.Add(productionBatchModel);

        return productionBatchModel;
    }

    /// <summary>
    /// Picks the supply to activate and decides which batch it feeds: the current one, a new one,
    /// or a new one after confirmation. It then links products to that batch or finishes them,
    /// trims or removes current supplies and marks the chosen supply active, then saves with a
    /// reload. All of this runs inside the exclusive gate, so the confirmation dialog is shown
    /// while the gate is held and IsBusy is true.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanActivateSupply))]
    private async Task ActivateSupply()
    {
        // In concurrent mode a selected supply is required; single-batch mode ignores the
        // selection.
        if (ProductionRunModel.MaxConcurrentBatches > 1 && SelectedProductionRunSupply == null)
        {
            return;
        }

        using IDisposable _ = SuppressExternalRefresh();

        try
        {
            await ExecuteExclusiveAsync(async _ =>
            {
                List<LaneGroup>? laneGroups = null;
                ProductionRunSupplyModel? supplyToActivate = null;
                // Single-batch mode takes the first waiting supply. Concurrent mode takes its
                // scope from the selection, or from the first waiting supply, and activates the
                // selection when it is waiting, otherwise the first waiting supply in that scope.
                if (ProductionRunModel.MaxConcurrentBatches == 1)
                {
                    supplyToActivate = ProductionRunModel.GetFirstWaitingSupply();
                }
                else
                {
                    var selected = SelectedProductionRunSupply ?? ProductionRunModel.GetFirstWaitingSupply();
                    if (selected == null)
                    {
                        _messageDialogService.ShowError("Nenhum fornecimento disponível para ativar.", "");
                        return;
                    }

                    laneGroups = ProductionRunModel.GetLaneGroupsForTracks(selected.Tracks);
                    if (laneGroups.Count == 0)
                    {
                        throw new Exception("Erro interno - scope inválido.");
                    }

                    supplyToActivate = SelectedProductionRunSupply?.ProductionRunSupplyStatus?.Code == "waiting"
                        ? SelectedProductionRunSupply
                        : ProductionRunModel.GetFirstWaitingSupplyForScope(laneGroups, true);
                }

                if (supplyToActivate == null)
                {
                    throw new Exception("Nenhum fornecimento disponível para ativar");
                }

                ProductionBatchModel? nextProductionBatch = null;
                ProductionBatchModel? currentProductionBatch;
                if (ProductionRunModel.MaxConcurrentBatches == 1)
                {
                    currentProductionBatch = ProductionRunModel.CurrentProductionBatches.FirstOrDefault();
                }
                else
                {
                    currentProductionBatch = ProductionRunModel.GetCurrentBatchForScope(laneGroups!);
                }
                // With no current batch, a new one is created. When the current batch must give
                // way, it is flagged as awaiting confirmation and a modal dialog opens: false
                // clears the flag and abandons the activation, while true or null creates a new
                // batch. Otherwise the current batch is reused.
                if (currentProductionBatch == null)
                {
                    nextProductionBatch = await CreateNewProductionBatch(supplyToActivate);
                }
                else if (currentProductionBatch.MustStartNewBatchFor(supplyToActivate))
                {
                    await _productionRunService.SetBatchAwaitingConfirmationAsync(ProductionRunModel.Id!.Value, currentProductionBatch.Id!.Value, true);
                    ProductionBatchWaitingForConfirmationDialog productionBatchWaitingForConfirmationDialog = new(ProductionRunModel.Id!.Value, currentProductionBatch.Id!.Value);
                    var dialogResult = productionBatchWaitingForConfirmationDialog.ShowDialog();
                    if (dialogResult == false)
                    {
                        await _productionRunService.SetBatchAwaitingConfirmationAsync(ProductionRunModel.Id!.Value, currentProductionBatch.Id!.Value, false);
                        return;
                    }

                    nextProductionBatch = await CreateNewProductionBatch(supplyToActivate);
                }
                else
                {
                    nextProductionBatch = currentProductionBatch;
                }

                // When the batch changed and the production system differs, every product is set
                // to "finished"; with the same system, each product gets a link to the new batch.
                // Without a previous batch all products are linked to the new one; a reused batch
                // changes nothing here.
                if (currentProductionBatch != null)
                {
                    if (currentProductionBatch.Id != nextProductionBatch.Id)
                    {
                        if (currentProductionBatch.EggProductionSystem.Id != nextProductionBatch.EggProductionSystem.Id)
                        {
                            foreach (ProductionRunProductModel productionRunProductModel in ProductionRunModel.ProductionRunProducts)
                            {
                                productionRunProductModel.ProductionState = _productionStates.First(ps => ps.Code == "finished");
                            }
                        }
                        else
                        {
                            foreach (ProductionRunProductModel productionRunProductModel in ProductionRunModel.ProductionRunProducts)
                            {
                                ProductionRunProductBatch newBatch = new() { ProductionBatchId = nextProductionBatch.Id };
                                productionRunProductModel.ProductionRunProductBatches.Add(new ProductionRunProductBatchModel(newBatch, productionRunProductModel));
                            }
                        }
                    }
                }
                else
                {
                    // No previous batch → add products to the NEW batch
                    foreach (ProductionRunProductModel productionRunProductModel in ProductionRunModel.ProductionRunProducts)
                    {
                        ProductionRunProductBatch newBatch = new() { ProductionBatchId = nextProductionBatch.Id };
                        productionRunProductModel.ProductionRunProductBatches.Add(new ProductionRunProductBatchModel(newBatch, productionRunProductModel));
                    }
                }

                List<ProductionRunSupplyModel> currentSupplies = new();

                if (ProductionRunModel.MaxConcurrentBatches == 1)
                {
                    currentSupplies = ProductionRunModel.ActiveProductionRunSupplies.ToList();
                }
                else
                {
                    throw new Exception("Not implemented");
                }

                List<ProductionRunSupplyModel> suppliesToRemove = new();
                // Example: an active supply of the same system on tracks {1,2,3}, when a supply on
                // {2,3} is activated, keeps only {1}; one on exactly {2,3} is removed; an active
                // supply of another system is removed whatever its tracks.
                foreach (var current in currentSupplies)
                {
                    if (current.EggProductionSystem?.Id != supplyToActivate.EggProductionSystem?.Id)
                    {
                        suppliesToRemove.Add(current);
                    }
                    else
                    {
                        foreach (var trackToRemove in current.Tracks.Where(track => supplyToActivate.Tracks.Contains(track)).ToList())
                        {
                            current.Tracks.Remove(trackToRemove);
                        }

                        if (current.Tracks.Count == 0)
                        {
                            suppliesToRemove.Add(current);
                        }
                    }
                }

                foreach (var supplyToRemove in suppliesToRemove)
                {
                    ProductionRunModel.ProductionRunSupplies.Remove(supplyToRemove);
                }

                // The chosen supply becomes active and is linked to the batch unless a link to
                // that batch already exists.
                supplyToActivate.ProductionRunSupplyStatus = _productionRunSupplyStatuses.First(s => s.Code == "active");
                if (supplyToActivate.ProductionRunSupplyBatches.FirstOrDefault(x => x.ProductionBatch.Id == nextProductionBatch.Id) == null)
                {
                    ProductionRunSupplyBatch newBatch = new() { ProductionBatchId = nextProductionBatch.Id };
                    supplyToActivate.ProductionRunSupplyBatches.Add(new ProductionRunSupplyBatchModel(newBatch, supplyToActivate));
                }

                // Queued next supplies of the same production system are cleared, since that
                // system is now the current one.
                foreach (ProductionRunSupplyModel productionRunSupplyModel in ProductionRunModel.ProductionRunSupplies.Where(prs => prs.IsNext && prs.EggProductionSystem != null && prs.EggProductionSystem.Id == supplyToActivate.EggProductionSystem!.Id))
                {
                    productionRunSupplyModel.IsNext = false;
                }

                ProductionRunModel.GetEntity().ProductionBatches.First(x => x.Id == nextProductionBatch.Id);
                // Update the UI view after modifying the collection
                ProductionRunSuppliesView?.Refresh();

                // SaveAsync(true) saves and then reloads the run; both run on the nested path of
                // ExecuteExclusiveAsync, so they do not wait for the gate this action holds.
                await SaveAsync(true);
                await RefreshReplenishmentsDebounced();
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao ativar fornecimento");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }

    private bool CanActivateSupply()
    {
        if (ProductionRunModel.MaxConcurrentBatches > 1)
        {
            if (SelectedProductionRunSupply == null)
            {
                return false;
            }

            var selectedLaneGroups = ProductionRunModel.GetLaneGroupsForTracks(SelectedProductionRunSupply.Tracks);
            if (selectedLaneGroups.Count == 0)
            {
                return false;
            }

            if (ProductionRunModel.GetFirstWaitingSupplyForScope(selectedLaneGroups, true) == null)
            {
                return false;
            }
        }
        else
        {
            if (ProductionRunModel.GetFirstWaitingSupply() == null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Flags the batch as awaiting confirmation and shows the dialog modally. Only a false result
    /// clears the flag and returns false; true or null return true and leave the flag set.
    /// </summary>
    private async Task<bool> WaitForBatchConfirmationAsync(ProductionBatchModel productionBatch)
    {
        await _productionRunService.SetBatchAwaitingConfirmationAsync(ProductionRunModel.Id!.Value, productionBatch.Id!.Value, true);
        ProductionBatchWaitingForConfirmationDialog productionBatchWaitingForConfirmationDialog = new(ProductionRunModel.Id!.Value, productionBatch.Id!.Value);
        var dialogResult = productionBatchWaitingForConfirmationDialog.ShowDialog();
        if (dialogResult == false)
        {
            await _productionRunService.SetBatchAwaitingConfirmationAsync(ProductionRunModel.Id!.Value, productionBatch.Id!.Value, false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Asks for confirmation only when the batch already has output on a supply link or a product
    /// link; then the service finishes the batch and the model is rebuilt from the returned run.
    /// </summary>
    [RelayCommand]
    private async Task FinishBatch(ProductionBatchModel productionBatch)
    {
        using IDisposable _ = SuppressExternalRefresh();

        try
        {
            await ExecuteExclusiveAsync(async _ =>
            {

                if (productionBatch.HasAnyProductionRunSupplyBatchWithOutput || productionBatch.HasAnyProductionRunProductBatchWithOutput)
                {
                    if (!await WaitForBatchConfirmationAsync(productionBatch))
                    {
                        return;
                    }
                }

                ProductionRun updatedProductionRun = await _productionRunService.FinishBatchAsync(ProductionRunModel.Id!.Value, productionBatch.Id!.Value, ProductionRunUtil.Includes);
                await SetupProductionRunModelAsync(updatedProductionRun);
            }, System.Threading.CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao remover fornecimento");
            _messageDialogService.ShowError($"Erro: {ex.Message}", "Erro Interno");
        }
    }
    #endregion

    #region Commands - Replenishments
    /// <summary>
    /// Only rows whose replenishment is required can be added. The stock search is limited to the
    /// product, excludes the run's origin location and is restricted to the origin's parent
    /// building.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanAddReplenishment))]
    private async Task AddReplenishment()
    {
        if (SelectedReplenishment == null)
        {
            return;
        }

        if (!SelectedReplenishment.Parent.IsRequired)
        {
            return;
        }

        // Create dialog
        InventoryFilter inventoryFilter = new InventoryFilter
        {
            ProductId = SelectedReplenishment.Parent!.Product.Id!,
            ExcludedLocationIds = [ProductionRunModel.OriginLocationId!.Value],
            BuildingId = ProductionRunModel.OriginLocation!.ParentId,
        };

        var productType = SelectedReplenishment.Parent.Product.ProductType;
        // For raw eggs, the first item of the sorted and grouped supplies view supplies the
        // minimum lay date and the producer code; a missing supply, lay date or production system
        // aborts with a dialog.
        if (productType.Code == "rawegg")
        {
            var productionRunSupply = (ProductionRunSuppliesView?.GetItemAt(0)) as ProductionRunSupplyModel;
            if (productionRunSupply == null)
            {
                _messageDialogService.Show("Erro desconhecido", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }

            if (!productionRunSupply.LayDate.HasValue)
            {
                _messageDialogService.Show("Erro interno - Data de Postura vazia", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }

            if (productionRunSupply!.EggProductionSystem == null)
            {
                _messageDialogService.Show("Erro interno - Modo de Produção vazio", "Erro", MessageDialogButton.Close, MessageDialogIcon.Error);
                return;
            }

            inventoryFilter.MinLayingDate = productionRunSupply.LayDate;
            inventoryFilter.EggProducerCode = productionRunSupply.EggProducerCode;
        }

        StockLevelSearchDialog stockLevelSearchDialog = new(inventoryFilter);
        var result = stockLevelSearchDialog.ShowDialog();
        // Both a null dialog result and the absence of a chosen stock level count as cancel.
        if (result == null || stockLevelSearchDialog.Result == null)
        {
            return;
        }

        // The chosen stock is moved into the origin location by a stock-movement document in the
        // terminal's series; no replenishment refresh is called here.
        Document document = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, stockLevelSearchDialog.Result, ProductionRunModel.OriginLocation!);
        await _documentService.SaveDocumentAsync(document);
        _toastManager.Show("Movimento de entrada realizado com sucesso.", "Successo", "WindowArea");
    }

    private bool CanAddReplenishment()
    {
        if (SelectedReplenishment == null)
        {
            return false;
        }

        if (!SelectedReplenishment.Parent.IsRequired)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// For each line of freshly calculated replenishments, reads the movement history of the line's
    /// handling unit and product. Lines with at most one movement, or without a matching earlier
    /// inbound movement, are skipped silently. Otherwise the stock is moved back to that movement's
    /// location.
    /// </summary>
    private async Task ReturnAllReplenishments()
    {
        var replenishments = await _productionReplenishmentService.CalculateReplenishmentsAsync(ProductionRunModel);
        foreach (ProductionReplenishmentLineModel replenishmentLine in replenishments.SelectMany(r => r.Lines))
        {
            var existingStockLevel = replenishmentLine.StockLevel;
            var stockHistory = await _inventoryService.GetStockHistoryAsync(new InventoryFilter() { HandlingUnitId = existingStockLevel.HandlingUnit.Id, ProductId = existingStockLevel.Product.Id!.Value });
            if (stockHistory.Count <= 1)
            {
                continue;
            }

            // Search all movements in reverse order and stop when found from loc different of stockLevel location
            var lastMovement = stockHistory.LastOrDefault(m => m.LocationId != existingStockLevel.Location.Id && m.CounterpartLocation?.Id == existingStockLevel.Location.Id && m.Direction == StockMovementDirection.In);
            if (lastMovement == null)
            {
                continue;
            }

            Document document = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, existingStockLevel, lastMovement.Location);
            await _documentService.SaveDocumentAsync(document);
        }
    }

    /// <summary>
    /// Finding the origin needs at least two history entries, a last entry at the stock's current
    /// location, and a most recent inbound movement at another location; each failure shows a
    /// dialog. The dialog then proposes that origin and the full quantity.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanReturnReplenishment))]
    private async Task ReturnReplenishment()
    {
        if (SelectedReplenishment == null)
        {
            return;
        }

        var existingStockLevel = SelectedReplenishment.StockLevel;
        if (existingStockLevel == null)
        {
            return;
        }

        var stockHistory = await _inventoryService.GetStockHistoryAsync(new InventoryFilter() { HandlingUnitId = existingStockLevel.HandlingUnit.Id, ProductId = existingStockLevel.Product.Id!.Value });
        if (stockHistory.Count <= 1)
        {
            _messageDialogService.Show("Erro interno - não é possível determinar o local de origem", "Erro Interno", MessageDialogButton.Close, MessageDialogIcon.Error);
            return;
        }

        if (stockHistory.Last().LocationId != existingStockLevel.Location.Id)
        {
            _messageDialogService.Show("Erro interno - descrepancia de local de stock", "Erro Interno", MessageDialogButton.Close, MessageDialogIcon.Error);
            return;
        }

        var lastMovement = stockHistory.LastOrDefault(m => m.LocationId != existingStockLevel.Location.Id && m.Direction == StockMovementDirection.In);
        if (lastMovement == null)
        {
            _messageDialogService.Show("Erro interno - não é possível determinar o local de origem", "Erro Interno", MessageDialogButton.Close, MessageDialogIcon.Error);
            return;
        }

        var originLocation = lastMovement.Location;
        ProductionReturnReplenishmentDialog dialog = new(existingStockLevel, originLocation, existingStockLevel.Quantity);
        var dialogResult = dialog.ShowDialog();
        if (dialogResult == null || dialog.Result == null)
        {
            return;
        }

        // Only the location (Item1) of the result is used; the document is built from the stock
        // level as it stands.
        var returnLoc = dialog.Result.Value.Item1;

        Document document = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, existingStockLevel, returnLoc);
        await _documentService.SaveDocumentAsync(document);
        _toastManager.Show("Movimento de saida realizado com sucesso.", "Successo", "WindowArea");
    }

    private bool CanReturnReplenishment()
    {
        if (SelectedReplenishment == null)
        {
            return false;
        }

        if (SelectedReplenishment.StockLevel == null)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Commands - Consumables
    /// <summary>
    /// Lets the user pick a unit of the consumable's product in the origin building and moves it to
    /// the grader's virtual location; the quantity is forced to 1 whatever the dialog returned.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSwapConsumable))]
    private async Task SwapConsumable()
    {
        if (SelectedConsumable == null)
        {
            return;
        }

        if (ProductionRunModel?.EggGrader?.VirtualLocation == null)
        {
            _messageDialogService.ShowError("Classificadora sem local virtual", "");
            return;
        }

        // Create a simple dialog to select consumable from stock
        StockLevelSearchDialog dialog = new(new InventoryFilter() { ProductId = SelectedConsumable.Product.Id!, BuildingId = ProductionRunModel.OriginLocation!.ParentId });
        var result = dialog.ShowDialog();
        if (result == null || dialog.Result == null)
        {
            return;
        }

        dialog.Result.Quantity = 1;
        Document document = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, dialog.Result, ProductionRunModel.EggGrader.VirtualLocation);
        await _documentService.SaveDocumentAsync(document);
        _messageDialogService.Show("Consumível trocado.", "Sucesso", MessageDialogButton.Close, MessageDialogIcon.Information);
    }

    private bool CanSwapConsumable()
    {
        if (SelectedConsumable == null)
        {
            return false;
        }

        return true;
    }
    #endregion

    #region Commands - Run
    /// <summary>
    /// Requires at least one product, at least one supply, and non-zero Stock on every required
    /// replenishment (row parents de-duplicated). Only then is the status set to "in_progress" and
    /// saved; the model's PropertyChanged handler updates IsRunning.
    /// </summary>
    [RelayCommand]
    private async Task Start()
    {
        if (ProductionRunModel!.ProductionRunProducts.Count == 0)
        {
            _messageDialogService.Show("Sem produções", "Erro Validação", MessageDialogButton.Close, MessageDialogIcon.Error);
            return;
        }

        if (ProductionRunModel!.ProductionRunSupplies.Count == 0)
        {
            _messageDialogService.Show("Sem fornecimentos", "Erro Validação", MessageDialogButton.Close, MessageDialogIcon.Error);
            return;
        }

        // A single required replenishment with Stock 0 blocks the start, even when every other
        // required replenishment has stock.
        if (!Replenishments!.Select(rl => rl.Parent).Where(r => r.IsRequired).Distinct().All(r => r.Stock != 0))
        {
            _messageDialogService.Show("Abastecimentos em falta", "Erro Validação", MessageDialogButton.Close, MessageDialogIcon.Error);
            return;
        }

        ProductionRunModel.ProductionRunStatus = _productionRunStatuses.First(prs => prs.Code == "in_progress");
        await SaveAsync();
    }

    /// <summary>
    /// Stops without any validation: sets status "stopped" and saves; IsRunning turns false through
    /// the status change handler.
    /// </summary>
    [RelayCommand]
    private async Task Stop()
    {
        ProductionRunModel.ProductionRunStatus = _productionRunStatuses.First(prs => prs.Code == "stopped");
        await SaveAsync();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Saves a clone of the given entity under suppression and the exclusive gate, and returns the
    /// service's result, which callers rely on for the new Id.
    /// </summary>
    private async Task<ProductionRun> SaveEntityAsync(ProductionRun productionRun)
    {
        ProductionRun? saved = null;
        using IDisposable _ = SuppressExternalRefresh();
        await ExecuteExclusiveAsync(async _ => { saved = await _productionRunService.SaveAsync(productionRun.Clone()); }, System.Threading.CancellationToken.None);
        return saved!;
    }

    /// <summary>
    /// Saves a clone of the model's entity, then copies only the Id back on the UI thread so a
    /// newly created run gets its Id; any other server-side change reaches the model only through a
    /// reload. With refresh true and a saved Id, the run is reloaded.
    /// </summary>
    private async Task SaveAsync(bool refresh = false)
    {
        using IDisposable _ = SuppressExternalRefresh();
        var productionRun = ProductionRunModel.GetEntity();
        ProductionRun? saved = null;
        await ExecuteExclusiveAsync(async _ =>
        {
            saved = await _productionRunService.SaveAsync(productionRun.Clone());
        }, System.Threading.CancellationToken.None);
        _uiThreadHelper.RunOnUIThread(() => { productionRun.Id = saved!.Id; });

        if (refresh)
        {
            if (saved!.Id != null)
            {
                await RefreshProductionRunAsync();
            }
        }
    }

    /// <summary>
    /// Disposing unsubscribes every event handler registered in the constructor before the base
    /// class disposes.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _disposables.Dispose();
        }

        base.Dispose(disposing);
    }
    #endregion  

    #region ITextInputHandler

    /// <summary>
    /// Receives text input (barcode, scancode, card swipe)
    /// Only processes input when the replenishment tab is active.
    /// </summary>
    public async Task HandleTextInputAsync(string text)
    {
        // Only process keyboard wedge scans when on the replenishment tab
        if (SelectedTabIndex != 2)
        {
            return;
        }

        await ProcessBarcode(text);
    }

    /// <summary>
    /// The code is first matched against the handling-unit identifiers of stock already in the
    /// replenishment rows, and a match is moved back out; any other code is tried as new stock to
    /// load. So scanning the same label twice moves stock in, then out. Returns whether a movement
    /// was saved.
    /// </summary>
    protected async Task<bool> ProcessBarcode(string barcodeText)
    {
        var stockLevelInReplenishment = Replenishments.Where(l => l.StockLevel?.HandlingUnit?.HandlingUnitIdentifier != null).Select(l => l.StockLevel!).FirstOrDefault(sl => sl.HandlingUnit.HandlingUnitIdentifier == barcodeText);
        if (stockLevelInReplenishment != null)
        {
            return await ReturnReplenishment(stockLevelInReplenishment);
        }

        return await TryLoadLocalProduct(barcodeText);
    }

    /// <summary>
    /// Barcode variant of the return command: the same origin checks, but failures show toasts and
    /// return false, and the stock goes straight to the origin without a dialog. The backward loop
    /// finds the most recent inbound movement at another location.
    /// </summary>
    protected async Task<bool> ReturnReplenishment(StockLevel stockLevel)
    {
        var stockHistory = await _inventoryService.GetStockHistoryAsync(new InventoryFilter() { ProductId = stockLevel.Product.Id!.Value, HandlingUnitId = stockLevel.HandlingUnit.Id });
        if (stockHistory.Count <= 1)
        {
            _toastManager.ShowError("Erro interno - não é possível determinar o local de origem", "Erro", "WindowArea");
            return false;
        }

        if (stockHistory.Last().LocationId != stockLevel.Location.Id)
        {
            _toastManager.ShowError("Erro interno - descrepancia de local de stock", "Erro", "WindowArea");
            return false;
        }

        StockMovement? lastMovement = null;
        for (int i = stockHistory.Count - 1; i >= 0; i--)
        {
            var stockMovement = stockHistory[i];
            if (stockMovement.Direction != StockMovementDirection.In)
            {
                continue;
            }

            if (stockMovement.LocationId != stockLevel.Location.Id)
            {
                lastMovement = stockMovement;
                break;
            }
        }

        if (lastMovement == null)
        {
            _toastManager.ShowError("Erro interno - não é possível determinar o local de origem", "Erro", "WindowArea");
            return false;
        }
        var originLocation = lastMovement.Location;

        Document document = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, stockLevel, originLocation);
        await _documentService.SaveDocumentAsync(document);
        _toastManager.Show("Movimento de saida realizado com sucesso.", "Successo", "WindowArea");
        return true;
    }

    /// <summary>
    /// The label must resolve to a handling unit holding exactly one stock level with available
    /// quantity; the run must have a current batch, and the product must match a replenishment. An
    /// unknown label returns false without a toast; other failures show a toast.
    /// </summary>
    protected async Task<bool> TryLoadLocalProduct(string barcodeText)
    {
        HandlingUnit? handlingUnit = await _handlingUnitService.FindByLabelCodeAsync(barcodeText);
        if (handlingUnit == null)
        {
            return false;
        }

        var stockLevelsInHu = await _inventoryService.GetStockLevelsAsync(new InventoryFilter() { HandlingUnitId = handlingUnit.Id });
        var stockLevelsAvailable = stockLevelsInHu.Where(sl => sl.Available > 0).ToList();
        if (stockLevelsAvailable.Count == 0)
        {
            _toastManager.ShowError($"Nenhum stock disponível neste volume {handlingUnit.HandlingUnitIdentifier}", "Erro", "WindowArea");
            return false;
        }

        if (stockLevelsAvailable.Count > 1)
        {
            _toastManager.ShowError($"Mais de um stock disponível neste volume: {handlingUnit.HandlingUnitIdentifier}", "Erro", "WindowArea");
            return false;
        }

        var currentProductionBatches = ProductionRunModel.CurrentProductionBatches;
        if (currentProductionBatches.Count == 0)
        {
            _toastManager.ShowError("Nenhum lote de produção ativo", "Erro", "WindowArea");
            return false;
        }

        var stockLevel = stockLevelsAvailable.First();
        var replenishment = Replenishments.Select(r => r.Parent).FirstOrDefault(r => r.Product.Id == stockLevel.Product.Id);
        if (replenishment == null)
        {
            _toastManager.ShowError($"Nenhum abastecimento encontrado para o produto {stockLevel.Product.Name}", "Erro", "WindowArea");
            return false;
        }

        var product = await _productService.FindByIdAsync(replenishment.Product.Id!.Value, [nameof(Product.ProductType)]);
        if (product == null)
        {
            _toastManager.ShowError("Product null", "Erro", "WindowArea");
            return false;
        }
        // For raw eggs, the lot must be set, a current batch of the product's production system
        // must exist, and the lot's lay date must not be earlier than that batch's. When lines
        // already exist, the producer must also match the first line's lot; for example, a lot
        // laid one day before the batch's lay date is refused.
        if (product.ProductType.Code == "rawegg")
        {
            if (stockLevel.Lot == null)
            {
                _toastManager.ShowError("stockLevel.Lot null", "Erro", "WindowArea");
                return false;
            }
            var productionBatch = currentProductionBatches.FirstOrDefault(pb => pb.EggProductionSystem == product.EggProductionSystem);
            if (productionBatch == null)
            {
                _toastManager.ShowError("Não existe lote de produção ativo deste Modo de Produção", "Erro", "WindowArea");
                return false;
            }

            if (stockLevel.Lot.LayDate < productionBatch.LayDate)
            {
                _toastManager.ShowError("A data de postura não pode ser anterior à data de postura definida para esta produção", "Erro", "WindowArea");
                return false;
            }

            if (replenishment.Lines.Count > 0)
            {
                var firstLot = replenishment.Lines.First();
                if (stockLevel.Lot.EggProducerCode != firstLot.StockLevel.Lot!.EggProducerCode)
                {
                    _toastManager.ShowError("O produtor não pode ser diferente do definido para esta produção", "Erro", "WindowArea");
                    return false;
                }
            }
        }

        // On success the stock is moved into the run's origin location through a stock-movement
        // document in the terminal's series.
        var document = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, stockLevel, ProductionRunModel.OriginLocation!);
        await _documentService.SaveDocumentAsync(document);
        _toastManager.Show("Movimento de entrada realizado com sucesso.", "Successo", "WindowArea");
        return true;
    }
    #endregion
}
