/*
 * Drives a production-confirmation screen for the egg grader bound to the session's terminal,
 * showing the product-batch rows of that grader's unfinished production run. Initialization loads
 * the terminal first, because every list reload depends on the grader it sets, and then loads the
 * rows and the production-system choices concurrently. Each reload rebuilds the shared Items
 * collection on the UI thread, restores the selection and recomputes the counters. The selected
 * row drives command availability, and the commands report boxes or confirm batches through the
 * production run service and print packaging labels. After a command reports to the service, it
 * raises an update event carrying the returned run, and registered change handlers trigger further
 * reloads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.ViewModels;
using Shared.Client.Wpf.Models;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Dtos;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

namespace Shared.Client.Wpf.ViewModels;

public partial class ProductionConfirmationViewModel : ViewModelBase
{
    private readonly IDocumentService _documentService;
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly IEggGraderService _eggGraderService;
    private readonly IEggProductionSystemService _eggProductionSystemService;
    private readonly IInventoryService _inventoryService;
    private readonly ILogger<ProductionConfirmationViewModel> _logger;
    private readonly ILotService _lotService;
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductionBatchService _productionBatchService;
    private readonly IProductionRunService _productionRunService;
    private readonly IProductionStateService _productionStateService;
    private readonly ISeriesService _seriesService;
    private readonly ITerminalService _terminalService;
    private readonly ITradeLotService _tradeLotService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly SessionManager _sessionManager;
    private readonly IEntityEventStore _entityEventStore;

    /// <summary>
    /// Filled by RefreshTerminal; _eggGrader is the gate for RefreshItemsAsync, which does nothing
    /// while it is still null.
    /// </summary>
    private Terminal? _terminal;
    private Location? _terminalBuilding;
    private Series? _terminalSeries;
    private EggGrader? _eggGrader;
    private EggGraderModel? _eggGraderModel;

    [ObservableProperty]
    protected DateTime productionDate = DateTime.Today;

    [ObservableProperty]
    protected EggProductionSystem? selectedEggProductionSystem;

    /// <summary>
    /// Each assignment re-evaluates CanExecute of the listed commands, so RefreshItemsAsync must
    /// reassign the selection after rebuilding rows for the buttons to reflect the fresh state.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(
        nameof(ConfirmWithoutRobotReadCommand),
        nameof(ManualConfirmCommand),
        nameof(PreprintLabelsCommand),
        nameof(PrintPackagingLabelCommand),
        nameof(IncExpProductionCommand),
        nameof(IncrementProductionCommand),
        nameof(ConfirmProductionBatchCommand)
    )]
    protected ProductionRunProductBatchModel? selectedItem;

    [ObservableProperty]
    protected ObservableCollection<EggProductionSystem> eggProductionSystems = new ObservableCollection<EggProductionSystem>();

    [ObservableProperty]
    protected ObservableCollection<ProductionRunProductBatchModel> items = new ObservableCollection<ProductionRunProductBatchModel>();

    /// <summary>
    /// Wraps the Items instance that exists at construction; reloads clear and refill that same
    /// instance rather than assigning a new collection, so the view stays attached.
    /// </summary>
    public ICollectionView ItemsView { get; }

    /// <summary>
    /// Number of product-batch rows currently listed, set by RefreshStats.
    /// </summary>
    [ObservableProperty]
    private int openCount;

    [ObservableProperty]
    private int closedCount;

    /// <summary>
    /// Number of distinct production batches among the rows that await finished-products
    /// confirmation, not a row count.
    /// </summary>
    [ObservableProperty]
    private int awaitingConfirmationCount;

    public ProductionConfirmationViewModel(
        IDocumentService documentService,
        IDocumentStatusService documentStatusService,
        IDocumentTypeService documentTypeService,
        DocumentPrintingService documentPrintingService,
        IEggGraderService eggGraderService,
        IEggProductionSystemService eggProductionSystemService,
        IInventoryService inventoryService,
        ILogger<ProductionConfirmationViewModel> logger,
        ILotService lotService,
        ILocationService locationService,
        IMessageDialogService messageDialogService,
        IProductionBatchService productionBatchService,
        IProductionRunService productionRunService,
        IProductionStateService productionStateService,
        ISeriesService seriesService,
        ITerminalService terminalService,
        ITradeLotService tradeLotService,
        IEntityEventStore entityEventStore,
        SessionManager sessionManager,
        IUIThreadHelper uiThreadHelper
    )
    {
        _documentService = documentService;
        _documentStatusService = documentStatusService;
        _documentTypeService = documentTypeService;
        _documentPrintingService = documentPrintingService;
        _eggGraderService = eggGraderService;
        _eggProductionSystemService = eggProductionSystemService;
        _inventoryService = inventoryService;
        _logger = logger;
        _lotService = lotService;
        _locationService = locationService;
        _messageDialogService = messageDialogService;
        _productionBatchService = productionBatchService;
        _productionRunService = productionRunService;
        _productionStateService = productionStateService;
        _seriesService = seriesService;
        _terminalService = terminalService;
        _tradeLotService = tradeLotService;
        _entityEventStore = entityEventStore;
        _sessionManager = sessionManager;
        _uiThreadHelper = uiThreadHelper;

        // Any change event for a production run or a document reloads the rows; before
        // RefreshTerminal has set the grader, the reload returns at once.
        _entityEventStore.RegisterHandler<EntityChangedEvent<ProductionRun>>(
            evt => RefreshItemsAsync());

        _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(
            evt => RefreshItemsAsync());

        ItemsView = CollectionViewSource.GetDefaultView(Items);
        ItemsView.GroupDescriptions.Clear();
        // Rows are grouped under their production batch, with newest batches first, then by state
        // sort order and start date, both descending.
        ItemsView.GroupDescriptions.Add(new
            PropertyGroupDescription("ProductionBatch"));
        ItemsView.SortDescriptions.Clear();
        ItemsView.SortDescriptions.Add(new
            SortDescription("ProductionBatch.StartDateTime", ListSortDirection.Descending));
        ItemsView.SortDescriptions.Add(new
            SortDescription("ProductionRunProduct.StateSortOrder",
                ListSortDirection.Descending));
        ItemsView.SortDescriptions.Add(new
           SortDescription("ProductionRunProduct.StartDate",
                ListSortDirection.Descending));
    }

    /// <summary>
    /// A failure in terminal loading stops LoadDataAsync before RefreshData, so the list stays
    /// empty and the error is shown in a dialog instead of propagating.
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
            _messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro Interno",
                MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    private async Task LoadDataAsync()
    {
        // Must run before RefreshData, since the item reload reads the grader it sets.
        await RefreshTerminal();
        await RefreshData();
    }

    /// <summary>
    /// Loads the session terminal with its related entities and derives the grader, series and
    /// building, throwing if the session has no terminal, the terminal is not found or it has no
    /// grader.
    /// </summary>
    protected async Task RefreshTerminal()
    {
        if (_sessionManager.TerminalId == null)
        {
            throw new InvalidOperationException("Sessão sem terminal");
        }

        _terminal = await _terminalService.FindByIdAsync(
              _sessionManager.TerminalId.Value,
              ["Series",
              "Location",
              "ComponentLocation",
              "FinishedProductLocation",
              "EggGrader",
              "EggGrader.PackingCenterLocation"]
          );

        if (_terminal == null)
        {
            throw new Exception("Terminal não encontrado");
        }

        _eggGrader = _terminal.EggGrader
            ?? throw new Exception("Terminal sem classificadora definida");
        // The egg grader model is rebuilt on each terminal refresh from the freshly loaded grader.
        _eggGraderModel = new EggGraderModel(_eggGrader);

        // SeriesId.Value and LocationId.Value require the terminal to have a series and a
        // location; a null id makes .Value throw.
        _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId.Value);

        _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId.Value);
        // Steps exactly one level up the location tree: a terminal in a location whose parent is a
        // building resolves to that building, but a deeper location resolves only to its direct
        // parent.
        if (_terminalBuilding.ParentId.HasValue)
        {
            _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId!.Value);
        }
    }

    protected async Task RefreshData()
    {
        // Both loads run concurrently; neither depends on the other.
        await Task.WhenAll(
            RefreshItemsAsync(),
            RefreshEggProductionSystems()
        );
    }

    /// <summary>
    /// Rebuilds the rows from the grader's unfinished production run, or clears them when there is
    /// none.
    /// </summary>
    protected async Task RefreshItemsAsync()
    {
        if (_eggGrader == null)
        {
            return;
        }

        var productionRun = await _productionRunService.FindUnfinishedByEggGraderIdAsync(
            _eggGrader.Id!.Value,
            Util.ProductionRunUtil.Includes);

        if (productionRun == null)
        {
            _uiThreadHelper.RunOnUIThread(() =>
            {
                Items.Clear();
                SelectedItem = null;
                RefreshStats();
            });
            return;
        }

        // Only the model's active production batches that have at least one product-batch row
        // contribute; their rows are flattened into one list.
        var productionRunModel = new ProductionRunModel(productionRun);

        var productionRunProductBatches = productionRunModel.ActiveProductionBatches
            .Where(pb => pb.ProductionRunProductBatches != null && pb.ProductionRunProductBatches.Any())
            .SelectMany(pb => pb.ProductionRunProductBatches!);

        // All collection edits happen on the UI thread because the bound view and its grouping are
        // not thread-safe.
        _uiThreadHelper.RunOnUIThread(() =>
        {
            // The selection is remembered by Id because the rebuilt rows are new objects; for
            // example, a selected row with Id 42 is reselected as the new row with Id 42, or
            // cleared if that row vanished.
            var selectedItemId = SelectedItem?.Id;

            Items.Clear();

            foreach (var item in productionRunProductBatches)
            {
                Items.Add(item);
            }

            SelectedItem = !selectedItemId.HasValue ? null : Items.FirstOrDefault(po => po.Id == selectedItemId);

            // Forces the view to regroup and resort after the bulk refill.
            ItemsView.Refresh();

            RefreshStats();
        });
    }

    /// <summary>
    /// Recomputes the counters from the current Items; called after every rebuild or clear.
    /// </summary>
    protected void RefreshStats()
    {
        var awaitingConfirmationCount = 0;

        // Distinct compares batches with the type's default equality, so several rows of one batch
        // count that batch once; for example, three rows across two batches, one awaiting, give
        // OpenCount 3 and AwaitingConfirmationCount 1.
        foreach (var pb in Items.Select(r => r.ProductionBatch).Distinct())
        {
            if (pb.IsAwaitingFinishedProductsConfirmation)
            {
                awaitingConfirmationCount++;
            }
        }

        _uiThreadHelper.RunOnUIThread(() =>
        {
            OpenCount = Items!.Count;
            AwaitingConfirmationCount = awaitingConfirmationCount;
        });
    }

    /// <summary>
    /// The whole fetch runs inside the UI-thread delegate, so the collection is cleared and
    /// refilled without crossing threads.
    /// </summary>
    protected async Task RefreshEggProductionSystems()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            List<EggProductionSystem> eggProductionSystems = await _eggProductionSystemService.GetAllAsync();

            EggProductionSystems.Clear();
            EggProductionSystems.Add(new EggProductionSystem() { Name = "Todos" });

            foreach (EggProductionSystem eggProductionSystem in eggProductionSystems)
            {
                EggProductionSystems.Add(eggProductionSystem);
            }
        });
    }

    /// <summary>
    /// Reports a labelled box for the selected product's GTIN to the service, then raises an update
    /// event with the returned run.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanIncExpProduction))]
    private async Task IncExpProduction()
    {
        try
        {
            // Guards repeat the CanExecute rules because the selection can change between
            // evaluation and execution; any failed guard simply does nothing.
            if (SelectedItem == null) return;
            if (SelectedItem.ProductionRunProduct == null) return;
            if (SelectedItem.ProductionRunProduct.ProductionRun == null) return;

            if (SelectedItem.ProductionRunProduct.ProductionState?.Code != "inProgress") return;

            var productionRun = SelectedItem.ProductionRunProduct.ProductionRun;

            if (productionRun.EggGrader == null) return;

            // ProductPackaging! assumes the product has packaging; without it, reading GTIN throws
            // and the error dialog is shown.
            var response = await _productionRunService.ReportBoxLabeledAsync(
                productionRun.EggGrader.Id!.Value,
                SelectedItem.ProductionRunProduct.ProductPackaging!.GTIN,
                "test");

            await _entityEventStore.Raise(new Shared.Events.EntityUpdatedEvent<ProductionRun>(response));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao incrementar produção");
            _messageDialogService.Show($"Erro: {ex.Message}", "Erro Interno",
                MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// Enabled only for a selected row whose batch exists and is not yet finished-goods confirmed
    /// and whose product state code is inProgress.
    /// </summary>
    private bool CanIncExpProduction()
    {
        if (SelectedItem == null)
        {
            return false;
        }

        if (SelectedItem.ProductionBatch == null)
        {
            return false;
        }

        if (SelectedItem.ProductionBatch.FinishedGoodsConfirmed)
        {
            return false;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shared by the increment commands; the guards return silently, which TryIncrementProduction
    /// still treats as success, while service errors propagate to the caller.
    /// </summary>
    private async Task IncrementProductionCoreAsync(bool isManual = false)
    {
        if (SelectedItem == null) return;
        if (SelectedItem.ProductionRunProduct == null) return;
        if (SelectedItem.ProductionRunProduct.ProductionRun == null) return;

        if (SelectedItem.ProductionRunProduct.ProductionState?.Code != "inProgress") return;

        var productionRun = SelectedItem.ProductionRunProduct.ProductionRun;

        if (productionRun.EggGrader == null) return;

        if (!isManual)
        {
            // Confirms one box for the grader and the packaging GTIN, and the returned run is
            // published as an update event.
            var response = await _productionRunService.ConfirmBoxAsync(
                productionRun.EggGrader.Id!.Value,
                SelectedItem.ProductionRunProduct.ProductPackaging!.GTIN, "test");

            await _entityEventStore.Raise(new Shared.Events.EntityUpdatedEvent<ProductionRun>(response));
        }
        else
        {
            throw new Exception("Not implemented");
        }
    }

    /// <summary>
    /// Wraps the core call so errors are logged and shown; it does not report success, unlike
    /// TryIncrementProduction, which callers use when printing must follow.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanIncrementProduction))]
    private async Task IncrementProduction()
    {
        try
        {
            await IncrementProductionCoreAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao incrementar produção");
            _messageDialogService.Show($"Erro: {ex.Message}", "Erro Interno",
                MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    /// <summary>Regista a caixa; false (erro mostrado) se o registo falhou.</summary>
    private async Task<bool> TryIncrementProduction(bool isManual = false)
    {
        try
        {
            await IncrementProductionCoreAsync(isManual);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao incrementar produção");
            _messageDialogService.Show($"Erro: {ex.Message}", "Erro Interno",
                MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// Same enabling rules as CanIncExpProduction: selection, an unconfirmed batch and an
    /// inProgress product.
    /// </summary>
    private bool CanIncrementProduction()
    {
        if (SelectedItem == null)
        {
            return false;
        }

        if (SelectedItem?.ProductionBatch == null)
        {
            return false;
        }

        if (SelectedItem.ProductionBatch.FinishedGoodsConfirmed)
        {
            return false;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Confirms the finished products of the selected row's whole batch, not just the row, passing
    /// the run id and the batch id.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirmProductionBatch))]
    private async Task ConfirmProductionBatch()
    {
        // Rechecks the CanExecute rules so a stale click on an already confirmed or
        // not-yet-awaiting batch does nothing.
        if (SelectedItem?.ProductionBatch == null)
        {
            return;
        }

        if (SelectedItem.ProductionBatch.FinishedGoodsConfirmed)
        {
            return;
        }

        if (!SelectedItem.ProductionBatch.IsAwaitingConfirmation)
        {
            return;
        }

        try
        {
            var response = await _productionRunService.ConfirmBatchFinishedProductsAsync(
                SelectedItem.ProductionRunProduct!.ProductionRunId!.Value,
                SelectedItem.ProductionBatch.Id!.Value);

            // Besides raising the event, the rows are reloaded directly so the confirmation state
            // shows without depending on a handler.
            await _entityEventStore.Raise(new Shared.Events.EntityUpdatedEvent<ProductionRun>(response));
            await RefreshItemsAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro ao confirmar lote de produção");
            _messageDialogService.Show($"Erro: {ex.Message}", "Erro Interno",
                MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    private bool CanConfirmProductionBatch()
    {
        if (SelectedItem?.ProductionBatch == null)
        {
            return false;
        }

        if (SelectedItem.ProductionBatch.FinishedGoodsConfirmed)
        {
            return false;
        }

        if (!SelectedItem.ProductionBatch.IsAwaitingConfirmation)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Registers a box the robot did not read, optionally printing its label.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirmWithoutRobotRead))]
    private async Task ConfirmWithoutRobotRead()
    {
        if (SelectedItem?.ProductionRunProduct == null) return;

        // Only applies while reported boxes exceed confirmed ones; for example, ReportedQuantity
        // 10 with Quantity 8 proceeds, while 10 and 10 stop here.
        if (SelectedItem.Quantity >= SelectedItem.ReportedQuantity)
            return;

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
            return;

        var dialog = new ProductionConfirmWithoutRobotHeadDialog();

        // Cancelling the dialog, or closing it without a result, registers nothing.
        if (dialog.ShowDialog() != true || dialog.Result == null)
        {
            return;
        }

        var (printLabel, printer, reportFile, numCopies) = dialog.Result.Value;

        // Printing happens only after a successful registration, so a failed service call never
        // produces a label.
        if (!await TryIncrementProduction())
        {
            return;
        }

        if (printLabel)
        {
            await PrintCurrentProductLabel(printer, reportFile, numCopies);
        }
    }

    /// <summary>
    /// Mirrors the checks at the start of ConfirmWithoutRobotRead so the button state matches what
    /// the command would do.
    /// </summary>
    private bool CanConfirmWithoutRobotRead()
    {
        if (SelectedItem?.ProductionRunProduct == null)
        {
            return false;
        }

        if (SelectedItem.Quantity >= SelectedItem.ReportedQuantity)
        {
            return false;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
        {
            return false;
        }

        return true;
    }

    [RelayCommand(CanExecute = nameof(CanManualConfirm))]
    private async Task ManualConfirm()
    {
        if (SelectedItem?.ProductionRunProduct == null)
        {
            return;
        }

        var productionRunProduct = SelectedItem.ProductionRunProduct;
        if (productionRunProduct == null)
        {
            return;
        }

        if (SelectedItem.ProductionBatch == null)
        {
            return;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
            return;

        var dialog = new PrintPackagingLabelDialog(productionRunProduct);
        dialog.ShowDialog();

        if (dialog.DialogResult != true || dialog.Result == null)
        {
            return;
        }

        if (!await TryIncrementProduction(isManual: true))
        {
            return;
        }

        var (printer, reportFile, numCopies) = dialog.Result.Value;

        await PrintCurrentProductLabel(printer, reportFile, numCopies);
    }

    private bool CanManualConfirm()
    {
        if (SelectedItem?.ProductionRunProduct == null)
        {
            return false;
        }

        if (SelectedItem.ProductionRunProduct == null)
        {
            return false;
        }

        if (SelectedItem.ProductionBatch == null)
        {
            return false;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Prints labels for the selected product without registering any production; the label carries
    /// the batch's production date.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanPreprintLabels))]
    private async Task PreprintLabels()
    {
        if (SelectedItem == null) return;

        var productionRunProduct = SelectedItem.ProductionRunProduct;
        if (productionRunProduct == null)
        {
            return;
        }

        if (SelectedItem.ProductionBatch == null)
        {
            return;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
            return;

        var dialog = new PrintPackagingLabelDialog(productionRunProduct);
        dialog.ShowDialog();

        if (dialog.DialogResult != true || dialog.Result == null)
        {
            return;
        }

        var (printer, reportFile, numCopies) = dialog.Result.Value;

        await PrintCurrentProductLabel(printer, reportFile, numCopies);
    }

    /// <summary>
    /// Builds a packaging label from the selected row's product and batch and sends it to the
    /// chosen printer; it silently does nothing if the row, product or batch is missing.
    /// </summary>
    private async Task PrintCurrentProductLabel(string printer, ReportFile reportFile, int numCopies)
    {
        if (SelectedItem == null)
        {
            return;
        }

        var productionRunProduct = SelectedItem.ProductionRunProduct;

        if (productionRunProduct == null)
        {
            return;
        }

        var productionBatch = SelectedItem.ProductionBatch;

        if (productionBatch == null)
        {
            return;
        }

        // The per-box quantity multiplies the eggs in one product unit by the units per packaging;
        // for example, 6 eggs times 30 units gives 180, and with no packaging the value stays 6.
        decimal quantity_per_CP = productionRunProduct.BOM.FreshEggQuantity;

        if (productionRunProduct.ProductPackaging != null)
        {
            quantity_per_CP = quantity_per_CP * productionRunProduct.ProductPackaging.Quantity;
        }

        // BestBeforeDate! requires the batch to have a best-before date; a null value makes .Value
        // throw, and the GTIN comes from the packaging when present, otherwise from the product.
        var packagingLabelDto = new PackagingLabelDto
        {
            ProductName = productionRunProduct.Product.Name,
            PackingCenterCode = productionBatch.PackingCenterLocation.PackingCentreCode,
            PackingCenterName = productionBatch.PackingCenterLocation.Name,
            EggGradeCode = productionRunProduct.Product.EggGrade.Name,
            SizesCode = ProductUtil.GetEggSizeCode(productionRunProduct.Product),
            SizesDescription = ProductUtil.GetEggSizeDescription(productionRunProduct.Product),
            PackingDate = productionBatch.ProductionDate.Date,
            BestBeforeDate = productionBatch.BestBeforeDate!.Value.Date,
            LotCode = productionBatch.BatchCode,
            TradeLotCode = productionBatch.TradeLotCode,
            Quantity = quantity_per_CP,
            Gtin = productionRunProduct.ProductPackaging == null ?
                productionRunProduct.Product.GTIN :
                productionRunProduct.ProductPackaging.GTIN
        };

        await _documentPrintingService.PrintPackagingLabel(
            packagingLabelDto, printer, reportFile.Id, numCopies);
    }

    /// <summary>
    /// Needs only a selected row whose product is inProgress; the batch and product checks happen
    /// inside the command.
    /// </summary>
    private bool CanPreprintLabels()
    {
        if (SelectedItem == null)
        {
            return false;
        }

        if (SelectedItem.ProductionRunProduct?.ProductionState?.Code != "inProgress")
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Prints a label for any selected row regardless of production state; unlike
    /// PrintCurrentProductLabel, it stamps today's date as the packing date.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanPrintPackagingLabel))]
    private async Task PrintPackagingLabel()
    {
        if (SelectedItem == null) return;

        var productionRunProduct = SelectedItem.ProductionRunProduct;

        if (productionRunProduct == null)
        {
            return;
        }

        var productionBatch = SelectedItem.ProductionBatch;

        if (productionBatch == null)
        {
            return;
        }

        var dialog = new PrintPackagingLabelDialog(productionRunProduct);
        dialog.ShowDialog();

        if (dialog.DialogResult != true || dialog.Result == null)
        {
            return;
        }

        var (printer, reportFile, numCopies) = dialog.Result.Value;

        // Same quantity rule as PrintCurrentProductLabel: fresh eggs per unit times the packaging
        // quantity when packaging exists.
        decimal quantity_per_CP = productionRunProduct.BOM.FreshEggQuantity;

        if (productionRunProduct.ProductPackaging != null)
        {
            quantity_per_CP = quantity_per_CP * productionRunProduct.ProductPackaging.Quantity;
        }

        var packagingLabelDto = new PackagingLabelDto
        {
            ProductName = productionRunProduct.Product.Name,
            PackingCenterCode = productionBatch.PackingCenterLocation.PackingCentreCode,
            PackingCenterName = productionBatch.PackingCenterLocation.Name,
            EggGradeCode = productionRunProduct.Product.EggGrade.Name,
            SizesCode = ProductUtil.GetEggSizeCode(productionRunProduct.Product),
            SizesDescription = ProductUtil.GetEggSizeDescription(productionRunProduct.Product),
            PackingDate = DateTime.Today,
            BestBeforeDate = productionBatch.BestBeforeDate!.Value.Date,
            LotCode = productionBatch.BatchCode,
            TradeLotCode = productionBatch.TradeLotCode,
            Quantity = quantity_per_CP,
            Gtin = productionRunProduct.ProductPackaging == null ?
                productionRunProduct.Product.GTIN :
                productionRunProduct.ProductPackaging.GTIN
        };

        await _documentPrintingService.PrintPackagingLabel(
            packagingLabelDto, printer, reportFile.Id, numCopies);
    }

    /// <summary>
    /// Only a selection is required, so this command stays enabled for confirmed batches and for
    /// products that are not inProgress.
    /// </summary>
    private bool CanPrintPackagingLabel()
    {
        if (SelectedItem == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Called by the generated property setter; changes made before initialization are ignored, and
    /// afterwards a row reload is started without waiting for it.
    /// </summary>
    partial void OnProductionDateChanged(DateTime oldValue, DateTime newValue)
    {
        if (!IsInitialized)
        {
            return;
        }

        RefreshItemsAsync();
    }

    /// <summary>
    /// Runs only when the collection property itself is replaced, not when items are added to it;
    /// like the date hook, it is skipped before initialization.
    /// </summary>
    partial void OnEggProductionSystemsChanged(ObservableCollection<EggProductionSystem> oldValue, ObservableCollection<EggProductionSystem> newValue)
    {
        if (!IsInitialized)
        {
            return;
        }

        RefreshItemsAsync();
    }
}
