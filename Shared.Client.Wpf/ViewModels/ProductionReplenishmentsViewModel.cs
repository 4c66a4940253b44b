/*
 * Shows the replenishment lines of the production run currently open on this session's egg grader,
 * and records stock movements into or out of that run's origin location. Loading runs in a fixed
 * order: RefreshTerminal resolves the terminal, egg grader, series and building, then the
 * unfinished run for that grader is loaded and ProductionReplenishmentService calculates the
 * replenishments. The result is flattened into one observable line list, which a grouped view and
 * a set of counters read from. Production-run change events reload the run, and document change
 * events recalculate the lines through a 200 ms debounce. Commands and scanned barcodes save
 * movement documents that either bring stock into the origin location or send a handling unit back
 * to the location it last entered from.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Data.Entities.Enums;
using Microsoft.Extensions.Logging;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.ViewModels;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Exceptions;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Services;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Services;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using Shared.Wpf.Interfaces;
using Shared.Client.Wpf.TerminalDialogs;
using ThrottleDebounce;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class ProductionReplenishmentsViewModel : ViewModelBase, ITextInputHandler
    {
        private readonly IDocumentService _documentService;
        private readonly IDocumentStatusService _documentStatusService;
        private readonly IDocumentTypeService _documentTypeService;
        private readonly DocumentPrintingService _documentPrintingService;
        private readonly IEggGraderService _eggGraderService;
        private readonly IEggProductionSystemService _eggProductionSystemService;
        private readonly IHandlingUnitService _handlingUnitService;
        private readonly IInventoryService _inventoryService;
        private readonly ILogger<ProductionReplenishmentsViewModel> _logger;
        private readonly ILotService _lotService;
        private readonly ILocationService _locationService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly ProductionReplenishmentService _productionReplenishmentService;
        private readonly IProductService _productService;
        private readonly IProductionRunService _productionRunService;
        private readonly IProductionStateService _productionStateService;
        private readonly ISeriesService _seriesService;
        private readonly StockMovementHelperService _stockMovementHelperService;
        private readonly ITerminalService _terminalService;
        private readonly IToastManager _toastManager;
        private readonly ITradeLotService _tradeLotService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly SessionManager _sessionManager;
        private readonly IUIThreadHelper _uiThreadHelper;
        /// <summary>
        /// Debounced wrapper around RefreshReplenishments, built in the constructor. Every path
        /// that recalculates the lines goes through it, so calls that arrive close together lead to
        /// a single calculation.
        /// </summary>
        private readonly RateLimitedFunc<Task> _refreshReplenishmentsDebounced;

        // Private/Protected fields
        private Terminal? _terminal;
        /// <summary>
        /// Set by RefreshTerminal to the terminal's own location, or to that location's parent when
        /// it has one.
        /// </summary>
        private Location? _terminalBuilding;
        private Series? _terminalSeries;
        /// <summary>
        /// Stays null until RefreshTerminal succeeds. While it is null, RefreshProductionRunAsync
        /// does nothing.
        /// </summary>
        private EggGrader? _eggGrader;
        private EggGraderModel? _eggGraderModel;

        /// <summary>
        /// Starts as an empty model so that bindings and the replenishment calculation have a value
        /// before any run loads. LoadProductionRunAsync replaces it as a whole rather than mutating
        /// it.
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ProductionRunModel productionRunModel = new();

        [ObservableProperty]
        protected ObservableCollection<EggProductionSystem> eggProductionSystems = [];

        /// <summary>
        /// Flat list of lines. Each parent replenishment adds all of its lines, or one placeholder
        /// line with only Parent set when it has none. Parent-level data such as IsRequired and
        /// Stock is always read through Parent.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<ProductionReplenishmentLineModel> replenishments = [];

        /// <summary>
        /// View over Replenishments, grouped first by whether the parent is required and then by
        /// the parent itself.
        /// </summary>
        [ObservableProperty]
        private ListCollectionView replenishmentsView;

        /// <summary>
        /// Changing the selection re-evaluates whether the add and return commands can execute.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(AddReplenishmentCommand))]
        [NotifyCanExecuteChangedFor(nameof(ReturnReplenishmentCommand))]
        public ProductionReplenishmentLineModel? selectedReplenishment;

        /// <summary>
        /// Number of required parents with Stock above zero, computed by RefreshStats.
        /// </summary>
        [ObservableProperty]
        private int replenishedCount;

        /// <summary>
        /// Number of parents that are not required, computed by RefreshStats.
        /// </summary>
        [ObservableProperty]
        private int unnecessaryCount;

        /// <summary>
        /// Number of required parents whose Stock is zero or less, computed by RefreshStats.
        /// </summary>
        [ObservableProperty]
        private int withoutStockCount;

        public ProductionReplenishmentsViewModel(
            IDocumentService documentService,
            IDocumentStatusService documentStatusService,
            IDocumentTypeService documentTypeService,
            DocumentPrintingService documentPrintingService,
            IEggGraderService eggGraderService,
            IEggProductionSystemService eggProductionSystemService,
            IHandlingUnitService handlingUnitService,
            IInventoryService inventoryService,
            ILogger<ProductionReplenishmentsViewModel> logger,
            ILotService lotService,
            ILocationService locationService,
            IMessageDialogService messageDialogService,
            IProductService productService,
            ProductionReplenishmentService productionReplenishmentService,
            IProductionRunService productionRunService,
            IProductionStateService productionStateService,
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
            _eggProductionSystemService = eggProductionSystemService;
            _handlingUnitService = handlingUnitService;
            _inventoryService = inventoryService;
            _logger = logger;
            _lotService = lotService;
            _locationService = locationService;
            _messageDialogService = messageDialogService;
            _productService = productService;
            _productionReplenishmentService = productionReplenishmentService;
            _productionRunService = productionRunService;
            _productionStateService = productionStateService;
            _seriesService = seriesService;
            _stockMovementHelperService = stockMovementHelperService;
            _terminalService = terminalService;
            _toastManager = toastManager;
            _tradeLotService = tradeLotService;
            _entityEventStore = entityEventStore;
            _sessionManager = sessionManager;
            _uiThreadHelper = uiThreadHelper;

            // Register event handlers
            _entityEventStore.RegisterHandler<EntityChangedEvent<ProductionRun>>(evt =>
            {
                // The returned task is discarded, so the handler does not wait for the reload, and
                // exceptions thrown by it are not observed here.
                _ = RefreshProductionRunAsync();
            });

            _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(evt =>
            {
                // Document changes go through the debounce, so a burst of document events within
                // 200 ms causes one recalculation.
                _ = RefreshReplenishmentsDebounced();
            });

            // Creates a new list view for the replenishments
            ReplenishmentsView = new ListCollectionView(Replenishments);
            // Group paths are plain strings resolved at runtime, so renaming Parent or IsRequired
            // would silently break the grouping.
            ReplenishmentsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent.IsRequired"));
            ReplenishmentsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent"));

            // Creates a new debounced refresh method
            _refreshReplenishmentsDebounced = Debouncer.Debounce(RefreshReplenishments, TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// Any failure while loading is logged and shown in an error dialog instead of being
        /// rethrown. The view then keeps whatever state was loaded before the failure.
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
                _messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro Interno", MessageDialogButton.OK, MessageDialogIcon.Error);
            }
        }

        private async Task LoadDataAsync()
        {
            // This must run first: RefreshProductionRunAsync returns early while _eggGrader is
            // null, and every movement document needs _terminalSeries.
            await RefreshTerminal();
            await RefreshData();
            await RefreshProductionRunAsync();
        }

        /// <summary>
        /// Throws when the session has no terminal, the terminal is not found, or it has no egg
        /// grader. The include list also loads the grader's PackingCenterLocation.
        /// </summary>
        protected async Task RefreshTerminal()
        {
            if (!_sessionManager.TerminalId.HasValue)
            {
                throw new InvalidOperationException("Sessão sem terminal");
            }

            _terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId.Value,
                [nameof(Terminal.Series),
                nameof(Terminal.Location),
                nameof(Terminal.ComponentLocation),
                nameof(Terminal.FinishedProductLocation),
                nameof(Terminal.EggGrader),
                $"{nameof(Terminal.EggGrader)}.{nameof(EggGrader.PackingCenterLocation)}"]);

            if (_terminal == null)
            {
                throw new Exception("Terminal não encontrado");
            }

            _eggGrader = _terminal.EggGrader ?? throw new Exception("Terminal sem classificadora definida");
            _eggGraderModel = new EggGraderModel(_eggGrader);

            // SeriesId and LocationId are dereferenced with !, so a terminal missing either one
            // throws when .Value is read.
            _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId!.Value);
            _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId!.Value);

            // Moves up exactly one level. For example, a terminal placed in a sub-location ends up
            // holding that sub-location's parent, even if the parent has a parent of its own.
            if (_terminalBuilding.ParentId != null)
            {
                _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId.Value);
            }
        }

        protected async Task RefreshData()
        {
            // The task list is empty, so the await completes immediately.
            IEnumerable<Task> tasks =
            [
            ];

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Returns without any change when there is no grader or no unfinished run. The current
        /// model and lines are then left as they were.
        /// </summary>
        protected async Task RefreshProductionRunAsync()
        {
            if (_eggGrader is null)
            {
                return;
            }

            ProductionRun? productionRun = await _productionRunService.FindUnfinishedByEggGraderIdAsync(_eggGrader.Id!.Value);

            if (productionRun is null)
            {
                return;
            }

            // The run is fetched a second time by its id so that the full
            // ProductionRunUtil.Includes navigations are loaded.
            await LoadProductionRunAsync(productionRun.Id!.Value);
        }

        private async Task LoadProductionRunAsync(Guid productionRunId)
        {
            ProductionRun? productionRun = await _productionRunService.FindByIdAsync(productionRunId, ProductionRunUtil.Includes);

            if (productionRun is null)
            {
                // Covers a run that disappears between the two lookups.
                throw new ProductionRunNotFoundException();
            }

            ProductionRunModel = new ProductionRunModel(productionRun);

            // Using the debounce means that a run event and a document event arriving close
            // together produce only one recalculation.
            await RefreshReplenishmentsDebounced();
        }

        private async Task RefreshReplenishmentsDebounced()
        {
            // Invoke may return null, as the fallback shows. In that case the await completes at
            // once instead of throwing.
            await (_refreshReplenishmentsDebounced.Invoke() ?? Task.CompletedTask);
        }

        private async Task RefreshReplenishments()
        {
            List<ProductionReplenishmentModel> replenishments = [];

            try
            {
                // The calculation reads the current ProductionRunModel, so it reflects whichever
                // run was last loaded.
                replenishments = await _productionReplenishmentService.CalculateReplenishmentsAsync(ProductionRunModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Erro ao calcular os abastecimentos de produção");
                // On failure the error is only logged. The previous lines and counters stay on
                // screen.
                return;
            }

            // The collection and the view are bound to the UI, so they are changed on the UI
            // thread.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                Replenishments.Clear();

                foreach (ProductionReplenishmentModel replenishment in replenishments)
                {
                    // The placeholder line keeps a parent with no stock lines visible as its own
                    // group. For example, a required product with nothing supplied yet still shows
                    // one empty row.
                    if (replenishment.Lines.Count == 0)
                    {
                        ProductionReplenishmentLineModel line = new()
                        {
                            Parent = replenishment,
                        };
                        Replenishments.Add(line);
                    }
                    else
                    {
                        foreach (ProductionReplenishmentLineModel line in replenishment.Lines)
                        {
                            Replenishments.Add(line);
                        }
                    }
                }

                // Regrouping after the collection is rebuilt.
                ReplenishmentsView.Refresh();
            });

            RefreshStats();
        }

        /// <summary>
        /// Counts each parent once, even when it has several lines. For example, parents A
        /// (required, Stock 5, two lines), B (required, Stock 0) and C (not required) give
        /// replenished 1, without stock 1 and unnecessary 1.
        /// </summary>
        protected void RefreshStats()
        {
            int replenishedCount = 0;
            int unnecessaryCount = 0;
            int withoutStockCount = 0;

            // Distinct collapses the lines that share one parent, using the parent's equality.
            IEnumerable<ProductionReplenishmentModel> parents = Replenishments.Select(r => r.Parent).Distinct();

            foreach (ProductionReplenishmentModel parent in parents)
            {
                if (parent.IsRequired)
                {
                    if (parent.Stock > 0)
                    {
                        replenishedCount++;
                    }
                    else
                    {
                        withoutStockCount++;
                    }
                }
                else
                {
                    unnecessaryCount++;
                }
            }

            // The totals are computed from the list first and then assigned on the UI thread,
            // because the properties are bound.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                ReplenishedCount = replenishedCount;
                UnnecessaryCount = unnecessaryCount;
                WithoutStockCount = withoutStockCount;
            });
        }

        /// <summary>
        /// Lets the user pick stock from the origin location's building, excluding the origin
        /// location itself, and records its entry into the origin location. It only works for
        /// required parents, matching CanAddReplenishment.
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

            InventoryFilter inventoryFilter = new()
            {
                ProductId = SelectedReplenishment.Parent.Product!.Id,
                ExcludedLocationIds = [ProductionRunModel.OriginLocationId!.Value],
                BuildingId = ProductionRunModel.OriginLocation!.ParentId,
            };

            // For "rawegg" products, the search is narrowed further using the run's next supply.
            if (SelectedReplenishment.Parent.Product!.ProductType!.Code == "rawegg")
            {
                // Supplies with IsNext true sort first because true orders above false when
                // descending, and ties go to the lowest SortOrder. For example, {IsNext false,
                // SortOrder 1} and {IsNext true, SortOrder 5} pick the second.
                ProductionRunSupplyModel? nextSupply = ProductionRunModel.ProductionRunSupplies
                    .OrderByDescending(x => x.IsNext)
                    .ThenBy(x => x.SortOrder)
                    .FirstOrDefault();

                // Por segurança ...
                if (nextSupply is null)
                {
                    _messageDialogService.Show("Erro desconhecido", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
                    return;
                }

                if (!nextSupply.LayDate.HasValue)
                {
                    _messageDialogService.Show("Erro interno - Data de Postura vazia", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
                    return;
                }

                // The production system is only checked for presence. Only the lay date and the
                // producer code are added to the filter.
                if (nextSupply.EggProductionSystem is null)
                {
                    _messageDialogService.Show("Erro interno - Modo de Produção vazio", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
                    return;
                }

                // The filter then requires lots laid on or after the supply's lay date and from
                // the same producer.
                inventoryFilter.MinLayingDate = nextSupply.LayDate;
                inventoryFilter.EggProducerCode = nextSupply.EggProducerCode;
            }

            StockLevelSearchDialog stockLevelSearchDialog = new(inventoryFilter);
            bool? result = stockLevelSearchDialog.ShowDialog();

            // The move stops when the dialog returns no value or no stock level was chosen.
            if (!result.HasValue || stockLevelSearchDialog.Result == null)
            {
                return;
            }

            // The chosen stock level is moved into the origin location using the terminal's
            // series. _terminalSeries is assumed to have been set by RefreshTerminal.
            Document stockMovementDocument = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, stockLevelSearchDialog.Result, ProductionRunModel.OriginLocation!);
            await _documentService.SaveDocumentAsync(stockMovementDocument);
            _messageDialogService.Show("Movimento de entrada realizado com sucesso.", "Sucesso", MessageDialogButton.OK, MessageDialogIcon.Information);
        }

        /// <summary>
        /// Same guards as the start of AddReplenishment, so the button is disabled whenever the
        /// command would do nothing.
        /// </summary>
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
        /// Sends the selected line's stock back. It reads the movement history of that handling
        /// unit and product, and proposes the last location the stock entered from. The user may
        /// choose a different destination in the dialog.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanReturnReplenishment))]
        private async Task ReturnReplenishment()
        {
            if (SelectedReplenishment == null)
            {
                return;
            }

            if (SelectedReplenishment.StockLevel == null)
            {
                return;
            }

            StockLevel existingStockLevel = SelectedReplenishment.StockLevel!;

            List<StockMovement> stockHistory = await _inventoryService.GetStockHistoryAsync(new InventoryFilter()
            {
                HandlingUnitId = existingStockLevel.HandlingUnit!.Id,
                ProductId = existingStockLevel.Product!.Id,
            });

            // With one entry or none there is no earlier location to return to.
            if (stockHistory.Count <= 1) {
                _messageDialogService.Show("Erro interno - não é possível determinar o local de origem", "Erro Interno", MessageDialogButton.OK, MessageDialogIcon.Error);
                return;
            }

            // The last entry is treated as the most recent one, and it must match where the stock
            // now sits.
            Guid lastLocationId = stockHistory.Last().LocationId;
            if (lastLocationId != existingStockLevel.Location!.Id)
            {
                _messageDialogService.Show("Erro interno - descrepancia de local de stock", "Erro Interno", MessageDialogButton.OK, MessageDialogIcon.Error);
                return;
            }

            // The source is the latest inbound movement at any other location. For example, the
            // history In at A, Out at A, In at B (current) yields A.
            StockMovement? previousMovementEntry = stockHistory
                .LastOrDefault(m => m.LocationId != existingStockLevel.Location!.Id
                    && m.Direction == StockMovementDirection.In);

            if (previousMovementEntry == null)
            {
                _messageDialogService.Show("Erro interno - não é possível determinar o local de origem", "Erro Interno", MessageDialogButton.OK, MessageDialogIcon.Error);
                return;
            }

            Location previousLocation = previousMovementEntry.Location!;
            // The dialog is opened with the found location and the stock level's full quantity.
            ProductionReturnReplenishmentDialog stockLevelDialog = new(existingStockLevel, previousLocation, existingStockLevel.Quantity);
            bool? result = stockLevelDialog.ShowDialog();

            if (result == null || stockLevelDialog.Result == null)
            {
                return;
            }

            // The destination is taken from the dialog result, which may differ from the proposed
            // location.
            Location selectedLocation = stockLevelDialog.Result.Value.Destination;

            Document stockMovementDocument = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, existingStockLevel, selectedLocation);
            await _documentService.SaveDocumentAsync(stockMovementDocument);
            _messageDialogService.Show("Movimento de saida realizado com sucesso.", "Sucesso", MessageDialogButton.OK, MessageDialogIcon.Information);
        }


        private bool CanReturnReplenishment()
        {
            if (SelectedReplenishment == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Entry point for scanned text, which is handled as a barcode.
        /// </summary>
        public async Task HandleTextInputAsync(string text)
        {
            await ProcessBarcode(text);
        }

        /// <summary>
        /// A barcode that matches the identifier of a handling unit already shown in the lines
        /// sends that unit back. Any other code is tried as an inbound label. The result is true
        /// only when a movement document was saved.
        /// </summary>
        protected async Task<bool> ProcessBarcode(string barcodeText)
        {
            // Replenishments pesquisar se existe algum com a HandlingUnit
            StockLevel? stockLevel = Replenishments
                .Where(l => l.StockLevel?.HandlingUnit?.HandlingUnitIdentifier != null)
                .Select(l => l.StockLevel)
                .FirstOrDefault(sl => sl!.HandlingUnit!.HandlingUnitIdentifier == barcodeText);

            if (stockLevel != null)
            {
                return await ReturnReplenishment(stockLevel);
            }

            return await TryLoadLocalProduct(barcodeText);
        }

        /// <summary>
        /// Scanner version of the return command. It runs the same history checks but shows no
        /// dialog, reports through toasts, and always moves the stock to the found previous
        /// location.
        /// </summary>
        protected async Task<bool> ReturnReplenishment(StockLevel stockLevel)
        {
            List<StockMovement> stockHistory = await _inventoryService.GetStockHistoryAsync(new InventoryFilter ()
            {
                ProductId = stockLevel.Product!.Id!.Value,
                HandlingUnitId = stockLevel.HandlingUnit!.Id,
            });

            if (stockHistory.Count <= 1)
            {
                _toastManager.ShowError("Erro interno - não é possível determinar o local de origem", "Erro");
                return false;
            }

            Guid lastLocationId = stockHistory.Last().LocationId;

            if (lastLocationId != stockLevel.Location!.Id)
            {
                _toastManager.ShowError("Erro interno - descrepancia de local de stock", "Erro");
                return false;
            }

            StockMovement? previousMovementEntry = null;

            // Walks from the newest entry backwards and stops at the first inbound movement at
            // another location. This gives the same result as the LastOrDefault search in the
            // command version.
            for (int i = stockHistory.Count - 1; i >= 0; i--)
            {
                StockMovement movement = stockHistory[i];
                if (movement.Direction == StockMovementDirection.In &&
                    movement.LocationId != stockLevel.Location!.Id)
                {
                    previousMovementEntry = movement;
                    break;
                }
            }

            if (previousMovementEntry == null)
            {
                _toastManager.ShowError("Erro interno - não é possível determinar o local de origem", "Erro");

                return false;
            }

            Location previousLocation = previousMovementEntry.Location!;

            Document stockMovementDocument = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, stockLevel, previousLocation);

            await _documentService.SaveDocumentAsync(stockMovementDocument);
            _toastManager.Show("Movimento de saida realizado com sucesso.", "Successo");

            return true;
        }

        /// <summary>
        /// Records a scanned handling unit as entering the origin location. It returns false
        /// without a message only when the label is unknown. Every other rejection shows an error
        /// toast.
        /// </summary>
        protected async Task<bool> TryLoadLocalProduct(string barcodeText)
        {
            HandlingUnit? handlingUnit = await _handlingUnitService.FindByLabelCodeAsync(barcodeText);
            if (handlingUnit is null)
            {
                return false;
            }

            List<StockLevel> stockLevels = await _inventoryService.GetStockLevelsAsync(new InventoryFilter
            {
                HandlingUnitId = handlingUnit.Id,
            });

            // Exactly one stock level with Available above zero is required. For example, levels
            // of 0 and 12 pass, while levels of 5 and 7 are rejected as ambiguous.
            List<StockLevel> positiveStocks = stockLevels.Where(sl => sl.Available > 0).ToList();
            if (positiveStocks.Count == 0)
            {
                _toastManager.ShowError($"Nenhum stock disponível neste volume {handlingUnit.HandlingUnitIdentifier}", "Erro");
                return false;
            }

            if (positiveStocks.Count > 1)
            {
                _toastManager.ShowError($"Mais de um stock disponível neste volume: {handlingUnit.HandlingUnitIdentifier}", "Erro");
                return false;
            }

            List<ProductionBatchModel> currentProductionBatches = ProductionRunModel.CurrentProductionBatches;

            // Checked before the product match because the "rawegg" checks below need an active
            // batch.
            if (currentProductionBatches.Count == 0)
            {
                _toastManager.ShowError("Nenhum lote de produção ativo", "Erro");
                return false;
            }

            StockLevel stockLevel = positiveStocks.First();

            // Takes the first parent whose product matches the scanned stock. Parents repeat once
            // per line in this sequence, but that does not change the match.
            ProductionReplenishmentModel? replenishment = Replenishments
                .Select(r => r.Parent)
                .FirstOrDefault(r => r.Product!.Id == stockLevel.Product!.Id);

            if (replenishment is null)
            {
                _toastManager.ShowError($"Nenhum abastecimento encontrado para o produto {stockLevel.Product.Name}", "Erro");
                return false;
            }

            // The product is reloaded with its ProductType so that the type code can be read.
            Product? product = await _productService.FindByIdAsync(replenishment.Product!.Id!.Value, [nameof(Product.ProductType)]);

            if (product is null)
            {
                _toastManager.ShowError($"Product null", "Erro");
                return false;
            }

            if (product.ProductType!.Code == "rawegg")
            {
                if (stockLevel.Lot is null)
                {
                    _toastManager.ShowError($"stockLevel.Lot null", "Erro");
                    return false;
                }

                // The batch is matched by equality of the production system with the product's.
                ProductionBatchModel? productionBatch = currentProductionBatches
                    .FirstOrDefault(pb => pb.EggProductionSystem == product.EggProductionSystem);

                if (productionBatch is null)
                {
                    _toastManager.ShowError("Não existe lote de produção ativo deste Modo de Produção", "Erro");
                    return false;
                }

                // A lot laid before the batch's lay date is rejected. A lot laid on the same day
                // or later is accepted.
                if (stockLevel.Lot.LayDate < productionBatch.LayDate)
                {
                    _toastManager.ShowError("A data de postura não pode ser anterior à data de postura definida para esta produção", "Erro");
                    return false;
                }

                // The producer must match the one on the first existing line. When nothing has
                // been supplied yet, only the placeholder line exists and the parent's Lines is
                // empty, so this check is skipped.
                if (replenishment.Lines.Count > 0)
                {
                    ProductionReplenishmentLineModel firstReplenishmentLine = replenishment.Lines.First();

                    if (stockLevel.Lot.EggProducerCode != firstReplenishmentLine.StockLevel!.Lot!.EggProducerCode)
                    {
                        _toastManager.ShowError("O produtor não pode ser diferente do definido para esta produção", "Erro");
                        return false;
                    }
                }
            }

            // The single positive stock level is moved into the run's origin location.
            Document stockMovementDocument = await _stockMovementHelperService.CreateMSDocumentAsync(_terminalSeries!, stockLevel, ProductionRunModel.OriginLocation!);
            await _documentService.SaveDocumentAsync(stockMovementDocument);
            _toastManager.Show("Movimento de entrada realizado com sucesso.", "Successo");

            return true;
        }
    }
}
