/*
 * Drives a WPF screen that records an egg entry from a pavilion into a stock warehouse as one
 * goods-receipt document. The constructor resolves services, subscribes to entity change events
 * and starts an unawaited initialization. That initialization loads reference data, the terminal
 * and its building, then the employee, unit, pavilion and warehouse lists. Selection changes
 * cascade through the generated change hooks: a pavilion reloads products and warehouses, while a
 * warehouse, pack spec product or quantity reloads the packaging material needed per line. Save
 * validates, builds one line per handling unit with its pallet, lot and packaging allocations,
 * persists and syncs the document, stores remembered stock-level choices and prints pallet labels.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Data.Entities.Enums;
using Microsoft.Extensions.Logging;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Client.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Util;
using Shared.Common.Validators;
using Shared.Common.Dtos;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;

namespace Shared.Client.Wpf.ViewModels;

/// <summary>
///     Provides the logic for entering stock in a warehouse within a desktop application.
///     This class is responsible for managing user interactions, data validation,
///     and communication with corresponding warehouse services.
/// </summary>
public partial class StockEntryViewModel : ObservableObject
{
    #region Services

    /// <summary>
    /// Source of entity change notifications; the constructor registers handlers here that keep the
    /// lists below in step with data edited elsewhere.
    /// </summary>
    private readonly IEntityEventStore _entityEventStore;
    private readonly IDocumentSynchronizer _documentSynchronizer;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly SessionManager _sessionManager;
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly IDocumentService _documentService;
    private readonly IEggProductionSystemService _eggProductionSystemService;
    private readonly IEmployeeService _employeeService;
    private readonly IHandlingUnitTypeService _handlingUnitTypeService;
    private readonly IInventoryService _inventoryService;
    private readonly ILocationService _locationService;
    private readonly ILogger<StockEntryViewModel> _logger;
    private readonly ILotTypeService _lotTypeService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IPackagingMaterialService _packagingMaterialService;
    private readonly IProductService _productService;
    private readonly IProductHandlingUnitTypeMappingService _productHandlingUnitTypeMappingService;
    private readonly IProductTypeService _productTypeService;
    private readonly IUOMService _uomService;
    private readonly IUserService _userService;
    private readonly ISeriesService _seriesService;
    private readonly ITerminalService _terminalService;
    private readonly ITerminalScreenService _terminalScreenService;
    private readonly ITerminalStateService _terminalStateService;
    /// <summary>
    /// Created here rather than resolved, and used only by ValidateDocument on the fully built
    /// document just before it is saved.
    /// </summary>
    private readonly DocumentValidator _documentValidator = new();
    private readonly IUIThreadHelper _uiThreadHelper;

    #endregion

    private List<EggProductionSystem> _eggProductionSystems;
    private List<HandlingUnitType> _handlingUnitTypes;
    private List<LotType> _lotTypes;
    private List<ProductType> _productTypes;
    private List<DocumentStatus> _documentStatuses;
    /// <summary>
    /// Status given to every saved document, so entries are created already finished; picked by the
    /// code "finished" during initialization.
    /// </summary>
    private DocumentStatus _closedDocumentStatus;
    /// <summary>
    /// Document type with code GR, used both for saved documents and for the reprint dialog.
    /// </summary>
    private DocumentType _grDocumentType;
    /// <summary>
    /// Pallet type given to every handling unit created in Save, one per document line.
    /// </summary>
    private HandlingUnitType _palletHandlingUnitType;
    /// <summary>
    /// Building that holds the terminal's location (the location's parent when it has one);
    /// pavilion and warehouse queries are limited to its children.
    /// </summary>
    private Location _terminalBuilding;
    /// <summary>
    /// Lot type handed to LotUtil.CreateHatcheryLot for each line.
    /// </summary>
    private LotType _hatcheryLotType;
    /// <summary>
    /// Product type with code rawegg; only products of this type are offered.
    /// </summary>
    private ProductType _rawEggType;
    /// <summary>
    /// Series of the terminal, stamped on the document and on every handling unit.
    /// </summary>
    private Series _terminalSeries;
    private TerminalModel _terminal;
    /// <summary>
    /// Row holding this terminal's saved state for the eggEntry screen; it may be a new, unsaved
    /// instance until Save first stores a remembered stock level.
    /// </summary>
    private TerminalState _terminalState;
    private User _user;
    /// <summary>
    /// Starts empty and is replaced whole by RefreshUOMs; BaseUomQuantityLabel searches it for
    /// reference units.
    /// </summary>
    private List<UOM> _uoms = [];
    /// <summary>
    /// Screen state read from _terminalState; its SelectedStockLevels remember which stock level
    /// was chosen per packaging material product, so Save need not ask again.
    /// </summary>
    private EggEntryTerminalState _screenState = new();
    /// <summary>
    /// Incremented on each RefreshPackagingMaterialStocks call, so a slower earlier call can tell
    /// it has been overtaken and drop its results.
    /// </summary>
    private int _refreshVersion;

    #region Properties

    [ObservableProperty] public ObservableCollection<Employee> employees = new();

    [ObservableProperty]
    public Employee selectedEmployee;

    [ObservableProperty] public ObservableCollection<Location> pavilions = new();

    /// <summary>
    /// Changing it reloads products and warehouses through OnSelectedPavilionChanged and
    /// re-evaluates whether Save can run.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public Location selectedPavilion;

    /// <summary>
    /// Changing it reloads packaging material stock for the new destination.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public Location selectedWarehouse;

    [ObservableProperty] public int selectedTabIndex;

    /// <summary>
    /// Grouped view over Pavilions, built in the constructor.
    /// </summary>
    [ObservableProperty] private CollectionViewSource pavilionsView;

    [ObservableProperty] public ObservableCollection<Location> warehouses = new();

    [ObservableProperty] private CollectionViewSource warehousesView;

    [ObservableProperty] public ObservableCollection<Product> products = new();

    /// <summary>
    /// Drives the derived unit labels and totals below; those getters are recomputed by the UI only
    /// when a listed property raises its notification.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantityLabel))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantity))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantityVisibility))]
    [NotifyPropertyChangedFor(nameof(BaseUomQuantity))]
    [NotifyPropertyChangedFor(nameof(BaseUomQuantityLabel))]
    public Product selectedProduct;

    /// <summary>
    /// Names the unit Quantity is typed in: with a positive TotalQuantity each unit is one handling
    /// unit of the pack spec, otherwise it is the pack spec product's TotalQuantityUOM. Raised only
    /// when SelectedPackSpecProduct changes.
    /// </summary>
    public string QuantityLabel
    {
        get
        {
            if (SelectedPackSpecProduct?.TotalQuantityUOM == null)
            {
                return "Quantidade";
            }

            if (SelectedPackSpecProduct.TotalQuantity > 0)
            {
                return "Quantidade " +
                       $"({SelectedPackSpecProduct.PackSpec.HandlingUnitType.Name}(s))";
            }

            return "Quantidade " +
                   $"({SelectedPackSpecProduct.TotalQuantityUOM.Name}(s))";
        }
    }

    /// <summary>
    /// Hidden when the product's unit is already the reference unit, because the base quantity
    /// display then shows that same unit.
    /// </summary>
    public Visibility ProductUomQuantityVisibility
    {
        get
        {
            if (SelectedProduct == null)
            {
                return Visibility.Hidden;
            }

            if (SelectedProduct.UOM.IsReferenceUnit)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }
    }

    public string ProductUomQuantityLabel
    {
        get
        {
            if (SelectedProduct == null)
            {
                return string.Empty;
            }

            var uomName = SelectedProduct.UOM.Name;

            return $"Total {uomName}(s): ";
        }
    }

    /// <summary>
    /// Zero until both a product and a pack spec product are selected, which also keeps
    /// GetProductUomQuantity from dereferencing nulls.
    /// </summary>
    public decimal ProductUomQuantity
    {
        get
        {
            if (SelectedProduct == null)
            {
                return decimal.Zero;
            }

            if (SelectedPackSpecProduct == null)
            {
                return decimal.Zero;
            }

            return GetProductUomQuantity();
        }
    }

    /// <summary>
    /// Shows the reference unit of the product's UOM category; for a non-reference unit it searches
    /// _uoms, where First throws if no reference unit of that category is loaded.
    /// </summary>
    public string BaseUomQuantityLabel
    {
        get
        {
            if (SelectedProduct == null)
            {
                return string.Empty;
            }

            var uom = SelectedProduct.UOM;

            if (!uom.IsReferenceUnit)
            {
                uom = _uoms.First(u => u.CategoryId == uom.CategoryId && u.IsReferenceUnit);
            }

            return $"Total {uom.Name}(s): ";
        }
    }

    /// <summary>
    /// Same guards as ProductUomQuantity before GetBaseUomQuantity reads the pack spec product.
    /// </summary>
    public decimal BaseUomQuantity
    {
        get
        {
            if (SelectedProduct == null)
            {
                return decimal.Zero;
            }

            if (SelectedPackSpecProduct == null)
            {
                return decimal.Zero;
            }

            return GetBaseUomQuantity();
        }
    }

    /// <summary>
    /// Changing it refreshes every derived label and total and, through
    /// OnSelectedPackSpecProductChanged, the packaging material stock list.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantityLabel))]
    [NotifyPropertyChangedFor(nameof(QuantityLabel))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantity))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantityVisibility))]
    [NotifyPropertyChangedFor(nameof(BaseUomQuantity))]
    [NotifyPropertyChangedFor(nameof(BaseUomQuantityLabel))]
    public PackSpecProduct selectedPackSpecProduct;

    /// <summary>
    /// Egg lay date written to the document and used to build each line's lot.
    /// </summary>
    [ObservableProperty] public DateTime layDate = DateTime.Today;

    /// <summary>
    /// Must be positive for Save to be enabled and for Validate to pass.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public int expirationDays = 28;

    /// <summary>
    /// Entered amount: a count of handling units when the pack spec product has a positive
    /// TotalQuantity (then it must be whole, see Validate), otherwise an amount in
    /// TotalQuantityUOM. Each change reloads packaging material stock.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyPropertyChangedFor(nameof(ProductUomQuantity))]
    [NotifyPropertyChangedFor(nameof(BaseUomQuantity))]
    public decimal quantity = 1;

    /// <summary>
    /// Multiplies Quantity by TotalQuantity when that is positive, then hands the total to
    /// UOMConverter.Convert with the product's UOM factor, the pack spec product's unit factor and
    /// 2. Example: Quantity 3 with TotalQuantity 30 passes 90 to the converter. Callers must ensure
    /// both selections are non-null.
    /// </summary>
    private decimal GetProductUomQuantity()
    {
        var qt = Quantity;
        if (SelectedPackSpecProduct.TotalQuantity > decimal.Zero)
        {
            qt *= SelectedPackSpecProduct.TotalQuantity;
        }

        return UOMConverter.Convert(
            qt,
            SelectedProduct.UOM.Factor,
            SelectedPackSpecProduct.TotalQuantityUOM.Factor,
            2);
    }
    
    /// <summary>
    /// Total amount in the pack spec product's own unit: the same multiplication, then a conversion
    /// whose two factors are both TotalQuantityUOM.Factor. Save and RefreshPackagingMaterialStocks
    /// divide this by the line count to get each line's quantity.
    /// </summary>
    private decimal GetSelectedUomQuantity()
    {
        var qt = Quantity;
        // Se o caso for por tabuleiro, cada "Quantity" é um caixa, logo atualiza qty para "90"
        if (SelectedPackSpecProduct.TotalQuantity > decimal.Zero)
        {
            qt = qt * SelectedPackSpecProduct.TotalQuantity;
        }

        return UOMConverter.Convert(
            qt,
            SelectedPackSpecProduct.TotalQuantityUOM.Factor,
            SelectedPackSpecProduct.TotalQuantityUOM.Factor);
    }

    /// <summary>
    /// Computes the total in the reference unit without UOMConverter: the handling-unit
    /// multiplication, then a multiplication by the unit factor unless TotalQuantityUOM is already
    /// the reference unit. Example: Quantity 2, TotalQuantity 30 and a factor of 12 give 2 × 30 =
    /// 60, then 720.
    /// </summary>
    private decimal GetBaseUomQuantity()
    {
        var qt = Quantity;
        // Se o caso for por tabuleiro, cada "Quantity" é um caixa, logo atualiza qty para "tabuleiros por caixa"
        if (SelectedPackSpecProduct.TotalQuantity > decimal.Zero)
        {
            qt = qt * SelectedPackSpecProduct.TotalQuantity;
        }
        
        if (!SelectedPackSpecProduct.TotalQuantityUOM.IsReferenceUnit)
        {
            qt = qt * SelectedPackSpecProduct.TotalQuantityUOM.Factor;
        }

        return qt;
    }

    /// <summary>
    /// Per-line packaging requirements with availability in the selected warehouse; Validate checks
    /// them against stock and Save turns each into an allocation on every line.
    /// </summary>
    [ObservableProperty]
    protected ObservableCollection<PackagingMaterialStockModel> packagingMaterialStocks = new();

    #endregion

    /// <summary>
    /// Resolves all dependencies through ServiceLocator, so the view model takes no constructor
    /// arguments.
    /// </summary>
    public StockEntryViewModel()
    {
        #region Services

        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _documentSynchronizer = ServiceLocator.GetRequiredService<IDocumentSynchronizer>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _sessionManager = ServiceLocator.GetRequiredService<SessionManager>();
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentStatusService = ServiceLocator.GetRequiredService<IDocumentStatusService>();
        _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _eggProductionSystemService = ServiceLocator.GetRequiredService<IEggProductionSystemService>();
        _employeeService = ServiceLocator.GetRequiredService<IEmployeeService>();
        _handlingUnitTypeService = ServiceLocator.GetRequiredService<IHandlingUnitTypeService>();
        _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
        _locationService = ServiceLocator.GetRequiredService<ILocationService>();
        _logger = ServiceLocator.GetRequiredService<ILogger<StockEntryViewModel>>();
        _lotTypeService = ServiceLocator.GetRequiredService<ILotTypeService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _productService = ServiceLocator.GetRequiredService<IProductService>();
        _packagingMaterialService = ServiceLocator.GetRequiredService<IPackagingMaterialService>();
        _productHandlingUnitTypeMappingService = ServiceLocator.GetRequiredService<IProductHandlingUnitTypeMappingService>();
        _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
        _uomService = ServiceLocator.GetRequiredService<IUOMService>();
        _userService = ServiceLocator.GetRequiredService<IUserService>();
        _seriesService = ServiceLocator.GetRequiredService<ISeriesService>();
        _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
        _terminalScreenService = ServiceLocator.GetRequiredService<ITerminalScreenService>();
        _terminalStateService = ServiceLocator.GetRequiredService<ITerminalStateService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        // Reloads terminal, series, building and screen state only when the changed terminal is
        // the one this screen uses; events arriving before initialization has set _terminal are
        // ignored.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Terminal>>(async @event =>
        {
            if (_terminal == null)
            {
                return;
            }

            if (_terminal.Id != @event.Entity.Id)
            {
                return;
            }

            await RefreshTerminal();
        });

        // Location edits can change both lists; the returned tasks are not awaited, so the two
        // refreshes run without waiting for each other.
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Location>>(_ =>
        {
            RefreshPavilions();
            RefreshWarehouses();
        });

        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Employee>>(_ => { RefreshEmployees(); });

        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Product>>(_ => { RefreshProducts(); });

        _entityEventStore.RegisterHandler<EntitiesChangedEvent<UOM>>(_ => { RefreshUOMs(); });

        // Any document change can alter packaging material stock in the warehouse, so requirements
        // and availability are reloaded.
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Document>>(_ => { RefreshPackagingMaterialStocks(); });

        #endregion

        #region Views

        // Pavilions and warehouses are shown grouped by their parent's name; the views wrap the
        // collections, so refilling a collection updates the grouped display.
        PavilionsView = new CollectionViewSource();
        PavilionsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent.Name"));
        PavilionsView.Source = Pavilions;

        WarehousesView = new CollectionViewSource();
        WarehousesView.GroupDescriptions.Add(new PropertyGroupDescription("Parent.Name"));
        WarehousesView.Source = Warehouses;

        #endregion
        
        // Started without awaiting: the constructor returns before data is loaded, and
        // InitializeAsync reports its own failures through the dialog service.
        InitializeAsync();
    }

    /// <summary>
    /// Loads lookup lists and picks the fixed entries this screen relies on by code; First throws
    /// when a code is missing, which the catch turns into a logged error and a dialog, leaving
    /// later steps undone. The terminal must be loaded before RefreshData, since pavilion and
    /// warehouse queries use _terminalBuilding.
    /// </summary>
    private async Task InitializeAsync()
    {
        try
        {
            // UserId.Value throws if the session has no user, which also ends in the catch below.
            _user = await _userService.FindByIdAsync(_sessionManager.UserId.Value);
            if (_user == null)
            {
                throw new Exception("Utilizador não encontrado");
            }
            
            _documentStatuses = await _documentStatusService.GetAllAsync();
            _closedDocumentStatus = _documentStatuses.First(ds => ds.Code == "finished");
            
            _eggProductionSystems = await _eggProductionSystemService.GetAllAsync();
            
            _handlingUnitTypes = await _handlingUnitTypeService.GetAllAsync();
            _palletHandlingUnitType =
                _handlingUnitTypes.First(hu => hu.Code == HandlingUnitType.PalletCode);
            
            _lotTypes = await _lotTypeService.GetAllAsync();
            _hatcheryLotType = _lotTypes.First(lt => lt.Code == "rawegg");
            
            _productTypes = await _productTypeService.GetAllAsync();
            _rawEggType = _productTypes.First(p => p.Code == "rawegg");
            
            var documentTypes = await _documentTypeService.GetAllAsync();
            _grDocumentType = documentTypes.First(d => d.Code == "GR");

            await RefreshEmployees();

            await RefreshTerminal();

            await RefreshData();

            // Prefers the employee linked to the logged-in user, otherwise the first in the list;
            // stays null when there are no employees.
            var employee = Employees.FirstOrDefault(e => e.UserId == _user.Id);
            if (employee != null)
            {
                SelectedEmployee = employee;
            }
            else
            {
                SelectedEmployee = Employees.FirstOrDefault();
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Erro - StockEntryViewModel.InitializeAsync");
            _messageDialogService.Show(
                e.Message,
                "Erro - StockEntryViewModel.InitializeAsync",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// Reads the session's terminal and derives its series, building and saved eggEntry screen
    /// state, all inside the UI thread helper so the fields are replaced there. A null TerminalId,
    /// SeriesId or LocationId throws on .Value.
    /// </summary>
    protected async Task RefreshTerminal()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId.Value);
            _terminal = new TerminalModel(terminal);

            _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId.Value);

            // Climbs one level only: a terminal placed in a pavilion resolves to that pavilion's
            // parent, while a location without a parent is used as the building itself.
            _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId.Value);
            if (_terminalBuilding.ParentId != null)
            {
                _terminalBuilding = await _locationService.FindByIdAsync(_terminalBuilding.ParentId.Value);
            }
            
            var terminalScreens = await _terminalScreenService.GetAllAsync();
            var eggEntryterminalScreen = terminalScreens.First(ts => ts.Code == "eggEntry");
            
            var terminalStates = await _terminalStateService.GetAllAsync();
            // State rows are keyed by terminal and screen; when none exists a new unsaved row is
            // prepared, and Save stores it the first time a stock level is remembered.
            _terminalState = terminalStates.FirstOrDefault(ts =>
                ts.TerminalId == _terminal.Id && ts.TerminalScreenId == eggEntryterminalScreen.Id);
            
            if (_terminalState == null)
            {
                _terminalState = new TerminalState()
                {
                    TerminalId = _terminal.Id,
                    TerminalScreenId = eggEntryterminalScreen.Id,
                };
            }
        
            _terminalState ??= new TerminalState();

            // _screenState is replaced here, so stock-level choices held only in memory and not
            // yet saved are dropped when the terminal is refreshed.
            _screenState = _terminalState.GetState<EggEntryTerminalState>();
        });
    }

    /// <summary>
    /// Reloads the lists concurrently. RefreshWarehouses leaves its list empty while no pavilion is
    /// selected, so on first load warehouses are filled when the pavilion selection fires
    /// OnSelectedPavilionChanged.
    /// </summary>
    protected async Task RefreshData()
    {
        await Task.WhenAll(
            RefreshEmployees(),
            RefreshUOMs(),
            RefreshPavilions(),
            RefreshWarehouses());
    }

    /// <summary>
    /// Replaces the list and reselects the previously selected employee by id; if that employee is
    /// gone or none was selected, the selection becomes null.
    /// </summary>
    protected async Task RefreshEmployees()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var employees = await _employeeService.GetAllAsync();

            Employees.Clear();

            var selectedEmployeeId = SelectedEmployee?.Id;
            foreach (var p in employees)
            {
                Employees.Add(p);
            }

            SelectedEmployee = selectedEmployeeId == null
                ? null
                : Employees.FirstOrDefault(u =>
                    u.Id == selectedEmployeeId
                );
        });
    }

    /// <summary>
    /// Queries egg-producing locations directly under the terminal building, with Parent included
    /// so the grouping by Parent.Name has data.
    /// </summary>
    protected async Task RefreshPavilions()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var pavilions = await _locationService.GetAllAsync(
                new LocationFilter()
                {
                    ProducesEggs = true,
                    ParentId = _terminalBuilding.Id.Value,
                },
                includes: ["Parent"]);

            // Locations without a loaded parent are dropped, so every listed pavilion has a group.
            pavilions = pavilions.Where(p => p.Parent != null).ToList();

            var selectedPavilionId = SelectedPavilion?.Id;

            Pavilions.Clear();
            foreach (var location in pavilions)
            {
                Pavilions.Add(location);
            }
            
            // Clearing and then reselecting by id assigns a fresh instance, so
            // OnSelectedPavilionChanged fires and products and warehouses reload too. Without a
            // previous match the first pavilion is chosen.
            SelectedPavilion = null;
            if (selectedPavilionId != null)
            {
                SelectedPavilion = Pavilions.FirstOrDefault(p =>
                    p.Id == selectedPavilionId
                );
            }

            if (SelectedPavilion == null && Pavilions.Any())
            {
                SelectedPavilion = Pavilions.FirstOrDefault();
            }
        });
    }

    /// <summary>
    /// With no pavilion selected the list stays empty. Otherwise it loads locations holding stock
    /// under the same building; the selected pavilion itself is not part of the filter.
    /// </summary>
    protected async Task RefreshWarehouses()
    {
        try
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                Warehouses.Clear();

                if (SelectedPavilion == null)
                {
                    return;
                }

                var warehouses = await _locationService.GetAllAsync(
                    new LocationFilter()
                    {
                        HasStock = true,
                        ParentId = _terminalBuilding.Id.Value,
                    },
                    includes: ["Parent"]);

                // The previous id is captured before SelectedWarehouse is nulled so the same
                // warehouse can be reselected; each assignment fires OnSelectedWarehouseChanged
                // and reloads packaging material stock.
                var selectedWarehouseId = SelectedWarehouse?.Id;

                SelectedWarehouse = null;
                Warehouses.Clear();
                foreach (var w in warehouses)
                {
                    Warehouses.Add(w);
                }

                if (selectedWarehouseId != null)
                {
                    SelectedWarehouse = Warehouses.FirstOrDefault(w => w.Id == selectedWarehouseId);
                }

                if (SelectedWarehouse == null && Warehouses.Count > 0)
                {
                    SelectedWarehouse = Warehouses.FirstOrDefault();
                }
            });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Erro - StockEntryViewModel.RefreshWarehouses");
            _messageDialogService.Show(
                e.Message,
                "Erro - StockEntryViewModel.RefreshWarehouses",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// Offers only raw egg products whose production system matches the pavilion: the system code
    /// is the first character of EggProducerCode parsed as an integer. A missing or non-numeric
    /// first character empties the list; a number with no matching system makes First throw,
    /// handled by the catch.
    /// </summary>
    protected async Task RefreshProducts()
    {
        try
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                if (SelectedPavilion == null || string.IsNullOrWhiteSpace(SelectedPavilion.EggProducerCode))
                {
                    Products.Clear();
                    return;
                }

                if (!int.TryParse(SelectedPavilion.EggProducerCode.AsSpan(0, 1), out var eggProductionSystemCode))
                {
                    Products.Clear();
                    return;
                }

                var eggProductionSystem =
                    _eggProductionSystems.First(e => e.Code == eggProductionSystemCode);

                // Loads products with their pack specs, levels and materials down to material
                // products and units in one call, so later quantity and packaging calculations
                // need no further loading.
                var products = (await _productService.GetOfTypeAsync(
                        _rawEggType.Id.Value,
                        includes: [
                            // head egg: level 1
                            nameof(Product.EggProductionSystem),
                            nameof(Product.PackSpecProducts),
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.TotalQuantityUOM)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.HandlingUnitType)}",
                            // pack spec level: level 2
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}",
                            // pack spec material level: level 3 (include product deeply for packaging material checks)
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}.{nameof(PackSpecMaterial.Product)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}.{nameof(PackSpecMaterial.Product)}.{nameof(Product.ProductType)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}.{nameof(PackSpecMaterial.Product)}.{nameof(Product.StockTrackingType)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}.{nameof(PackSpecMaterial.Product)}.{nameof(Product.UOM)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}.{nameof(PackSpecMaterial.UOM)}",
                            $"{nameof(Product.PackSpecProducts)}.{nameof(PackSpecProduct.PackSpec)}.{nameof(Common.Entities.PackSpec.PackSpecLevels)}.{nameof(PackSpecLevel.PackSpecMaterials)}.{nameof(PackSpecMaterial.SeparatorProduct)}",
                            // product related entities
                            nameof(Product.ProductType),
                            nameof(Product.StockTrackingType),
                            nameof(Product.UOM),
                        ])
                    ).Where(p => p.EggProductionSystemId == eggProductionSystem.Id).ToList();

                var selectedProductId = SelectedProduct?.Id;
                var selectedPackSpecProductId = SelectedPackSpecProduct?.Id;

                Products.Clear();
                foreach (var product in products)
                {
                    // Pack spec options are sorted in place by pack spec name, ignoring case, then
                    // by TotalQuantity descending; for two specs with the same name and totals 30
                    // and 0, the one with 30 comes first.
                    product.PackSpecProducts?.Sort((a, b) =>
                    {
                        var nameComparison = string.Compare(a.PackSpec?.Name, b.PackSpec?.Name,
                            StringComparison.OrdinalIgnoreCase);

                        if (nameComparison != 0)
                        {
                            return nameComparison;
                        }

                        return b.TotalQuantity.CompareTo(a.TotalQuantity);
                    });

                    Products.Add(product);
                }

                // Reselects the previous product by id, otherwise the first product; then the
                // previous pack spec product if the chosen product still has it, otherwise that
                // product's first option. With no options SelectedPackSpecProduct stays null and
                // Save stays disabled.
                SelectedProduct = null;
                if (selectedProductId != null)
                {
                    var selectedProduct = Products.FirstOrDefault(p => p.Id == selectedProductId);
                    if (selectedProduct != null)
                    {
                        SelectedProduct = selectedProduct;
                    }
                }

                if (SelectedProduct == null && Products.Count > 0)
                {
                    SelectedProduct = Products.FirstOrDefault();
                }

                SelectedPackSpecProduct = null;
                if (selectedPackSpecProductId != null)
                {
                    SelectedPackSpecProduct =
                        SelectedProduct?.PackSpecProducts?.FirstOrDefault(psp => psp.Id == selectedPackSpecProductId);
                }

                if (SelectedPackSpecProduct == null)
                {
                    if (SelectedProduct?.PackSpecProducts?.Count > 0)
                    {
                        SelectedPackSpecProduct = SelectedProduct?.PackSpecProducts?.FirstOrDefault();
                    }
                }
            });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Erro - StockEntryViewModel.RefreshProducts");
            _messageDialogService.Show(
                e.Message,
                "Erro - StockEntryViewModel.RefreshProducts",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// Replaces the unit list wholesale; no property notification is raised here, so
    /// BaseUomQuantityLabel reflects new units only when it is next re-read.
    /// </summary>
    protected async Task RefreshUOMs()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () => { _uoms = await _uomService.GetAllAsync(); });
    }

    /// <summary>
    /// Reloads per-line packaging requirements and availability for the selected pack spec product
    /// and warehouse. It is called without awaiting from several change hooks, so calls can
    /// overlap; the version check after the service call discards results from any call a newer one
    /// has overtaken.
    /// </summary>
    protected async Task RefreshPackagingMaterialStocks()
    {
        // Example: two calls take versions 5 and 6; when call 5 resumes, _refreshVersion is 6, so
        // it adds nothing and only call 6 fills the list.
        var version = ++_refreshVersion;

        try
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                PackagingMaterialStocks.Clear();

                if (SelectedPackSpecProduct == null)
                {
                    return;
                }

                if (SelectedWarehouse == null)
                {
                    return;
                }

                // Without a positive TotalQuantity the whole amount is one line; otherwise the
                // line count is the whole number of handling units. Example: Quantity 3 with
                // TotalQuantity 30 gives 3 lines sharing the converted amount of 90. A Quantity
                // below 1 floors to 0 and leaves the list empty instead of dividing by zero.
                var qt = 1;
                // Número de tabuleiros
                if (SelectedPackSpecProduct.TotalQuantity > decimal.Zero)
                {
                    qt = (int)Math.Floor(Quantity);
                }

                if (qt <= 0)
                {
                    return;
                }

                var quantityPerLine = GetSelectedUomQuantity() / qt;

                // Requirements are computed for one line's quantity, matching how Validate
                // multiplies them and Save books them per line.
                var stocks = await _packagingMaterialService.GetPackagingMaterialStockAsync(
                    SelectedPackSpecProduct,
                    quantityPerLine,
                    SelectedWarehouse.Id.Value);

                if (version != _refreshVersion)
                {
                    return;
                }

                foreach (var stock in stocks)
                {
                    PackagingMaterialStocks.Add(stock);
                }
            });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Erro - StockEntryViewModel.RefreshPackagingMaterialStocks");
            _messageDialogService.Show(
                e.Message,
                "Erro - StockEntryViewModel.RefreshPackagingMaterialStocks",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// Checks selections and amounts in a fixed order, stopping at the first failure with a warning
    /// dialog and returning false. Beyond CanSave it adds the employee check, the whole-number rule
    /// for handling-unit quantities and the packaging stock check.
    /// </summary>
    protected async Task<bool> Validate()
    {
        if (SelectedEmployee == null)
        {
            _messageDialogService.Show("Funcionário vazio ou inválido",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        if (SelectedPavilion == null)
        {
            _messageDialogService.Show("Pavilhao origem vazio ou inválido",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        if (SelectedWarehouse == null)
        {
            _messageDialogService.Show("Armazem destino vazio ou inválido",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        if (SelectedProduct == null)
        {
            _messageDialogService.Show("Produto vazio ou inválido",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        if (SelectedPackSpecProduct == null)
        {
            _messageDialogService.Show("Acondicionamento vazio ou inválido",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        if (ExpirationDays <= 0)
        {
            _messageDialogService.Show("Dias Validade inválido",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        if (Quantity <= 0)
        {
            _messageDialogService.Show("Quantidade inválida",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        // When Quantity counts handling units it must be whole, so 2.5 is rejected, because Save
        // creates one line per unit.
        if (SelectedPackSpecProduct.TotalQuantity > decimal.Zero && Quantity != Math.Floor(Quantity))
        {
            _messageDialogService.Show("Quantidade inválida",
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return await Task.FromResult(false);
        }

        // required quantities are per line, and Save books them once per line
        var numberOfLines = SelectedPackSpecProduct.TotalQuantity > decimal.Zero ? (int)Math.Floor(Quantity) : 1;

        // Requirements of the same material product are summed, multiplied by the line count and
        // compared with the first entry's AvailableQuantity. Example: entries of 2 and 1 with 3
        // lines need 9, which fails when 8 are available. It uses the list as last loaded by
        // RefreshPackagingMaterialStocks.
        foreach (var stock in PackagingMaterialStocks.GroupBy(s => s.Product.Id))
        {
            if (stock.Sum(s => s.RequiredQuantity) * numberOfLines > stock.First().AvailableQuantity)
            {
                _messageDialogService.Show("Materiais de Embalamento - stock insuficiente",
                    "Erro validação",
                    MessageDialogButton.OK,
                    MessageDialogIcon.Warning);
                return await Task.FromResult(false);
            }
        }

        return await Task.FromResult(true);
    }

    /// <summary>
    /// Opens the reprint labels dialog modally with the terminal's pallet printer and report and
    /// the current warehouse list and selection; the dialog is built through a factory resolved
    /// from ServiceLocator.
    /// </summary>
    [RelayCommand]
    protected void Reprint()
    {
        var locations = Warehouses.ToList();

        var viewModel =
            new ReprintLabelsViewModel(
                _grDocumentType, 
                _terminal.PalletLabelPrinter,
                _terminal.PalletLabelReport,
                locations,
                SelectedWarehouse
                );

        ServiceLocator.GetRequiredService<Func<ReprintLabelsViewModel, IReprintLabelsDialog>>().Invoke(viewModel)
            .ShowDialog();
    }

    /// <summary>
    /// Runs DocumentValidator on the assembled document and shows its Reason on failure; Save stops
    /// before persisting when this returns false.
    /// </summary>
    protected bool ValidateDocument(Document document)
    {
        var result = _documentValidator.Validate(document);
        if (!result.IsValid)
        {
            _messageDialogService.Show(result.Reason,
                "Erro validação",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Persists one goods-receipt document. Each line gets a new pallet handling unit, a hatchery
    /// lot and a single allocation from pavilion to warehouse, plus a packaging consumption
    /// allocation for every packaging material entry. Any early return before SaveDocumentAsync
    /// saves nothing. Afterwards it syncs, stores remembered stock levels and prints labels; errors
    /// there are logged or shown but do not undo the saved document.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSave))]
    public async Task Save()
    {
        if (!await Validate())
        {
            return;
        }

        // Mirrors the line count of RefreshPackagingMaterialStocks; Validate has ensured Quantity
        // is whole in the handling-unit case, so every line receives an equal share.
        var numberOfLines = 1;
        if (SelectedPackSpecProduct.TotalQuantity > decimal.Zero)
        {
            numberOfLines = (int)Math.Floor(Quantity);
        }

        var quantityPerLine = GetSelectedUomQuantity() / numberOfLines;
        
        // Created directly in the finished status, dated now, with the terminal's series and the
        // selected employee and user recorded as creators.
        var document = new Document
        {
            Series = _terminalSeries,
            Date = DateTime.Now,
            LayDate = LayDate,
            DestinationLocation = SelectedWarehouse,
            OriginLocation = SelectedPavilion,
            DocumentType = _grDocumentType,
            DocumentStatus = _closedDocumentStatus,
            CreatedByEmployeeId = SelectedEmployee.Id,
            CreatedByUserId = _user.Id,
            DocumentLines = new List<DocumentLine>(),
            PackagingMaterialAllocations =
                new List<PackagingMaterialAllocation>(),
        };

        var isScreenStateDirty = false;

        #region Lines

        for (var i = 0; i < numberOfLines; i++)
        {
            var documentLine = new DocumentLine
            {
                LineNumber = i + 1,
                Product = SelectedProduct,
                UOM = SelectedPackSpecProduct.TotalQuantityUOM,
                Quantity = quantityPerLine,
            };

            // The producer code is parsed again on every line; a non-numeric first character ends
            // Save with a warning before anything is stored.
            if (!int.TryParse(SelectedPavilion.EggProducerCode.AsSpan(0, 1), out var eggProductionSystemCode))
            {
                _messageDialogService.Show("Pavilhao com código de produtor inválido",
                    "Erro validação",
                    MessageDialogButton.OK,
                    MessageDialogIcon.Warning);
                return;
            }

            var eggProductionSystem =
                _eggProductionSystems.First(e => e.Code == eggProductionSystemCode);

            // One pallet per line; the same instance is the destination of the line allocation and
            // of that line's packaging allocations, tying them together.
            var handlingUnit = new HandlingUnit()
            {
                HandlingUnitTypeId = _palletHandlingUnitType.Id,
                SeriesId = _terminalSeries.Id,
                SeriesCode = _terminalSeries.Code,
                LocationCode = SelectedWarehouse.Code,
                Date = document.Date,
            };

            var lot = LotUtil.CreateHatcheryLot(
                _hatcheryLotType,
                _terminalSeries,
                SelectedProduct,
                LayDate,
                eggProductionSystem,
                SelectedPavilion.EggProducerCode);

            var documentLineAllocation = new DocumentLineAllocation()
            {
                OriginLocation = SelectedPavilion,
                DestinationLocation = SelectedWarehouse,
                Product = documentLine.Product,
                Quantity = documentLine.Quantity,
                DestinationHandlingUnit = handlingUnit,
                Lot = lot,
                UOM = documentLine.UOM,
            };

            #region packaging materials

            // Stock is queried per material on every line, so a material with several stock levels
            // is resolved once and then reused from _screenState on later lines.
            foreach (var packagingMaterial in this.PackagingMaterialStocks)
            {
                var packagingMaterialProductId = packagingMaterial.Product.Id.Value;

                var filter = new InventoryFilter()
                {
                    LocationId = SelectedWarehouse.Id,
                    ProductId = packagingMaterialProductId,
                };

                var stockLevels = await _inventoryService.GetStockLevelsAsync(filter);
                // A material with no stock level in the warehouse aborts the whole save.
                if (stockLevels.Count == 0)
                {
                    _messageDialogService.Show("Sem stock: " + packagingMaterial.Product.Name,
                        "Erro stock Material de Embalamento",
                        MessageDialogButton.OK,
                        MessageDialogIcon.Warning);
                    return;
                }

                StockLevel selectedStockLevel = null;

                // A single level is used directly; otherwise a remembered level is reused when it
                // still matches by product, lot and handling unit, and only then is the user
                // asked.
                if (stockLevels.Count == 1)
                {
                    selectedStockLevel = stockLevels.First();
                }
                else // select stock level from dialog
                {
                    // stock level was previously selected for this packaging material, reuse the same level
                    var savedStockLevel = _screenState.SelectedStockLevels.FirstOrDefault(
                        sl => sl.Product.Id == packagingMaterialProductId);

                    // saved stock level might differ from the new filtered stock levels, 
                    // so we must recheck it belongs to the current filtered list
                    if (savedStockLevel != null)
                    {
                        selectedStockLevel = stockLevels.FirstOrDefault(sl =>
                            sl.Product.Id == savedStockLevel.Product.Id &&
                            sl.Lot?.Id == savedStockLevel.Lot?.Id &&
                            sl.HandlingUnit?.Id == savedStockLevel.HandlingUnit?.Id
                        );
                    }

                    // current filtered stock levels don't contain the stored stock level, so select the stock level using the dialog
                    if (selectedStockLevel == null)
                    {
                        // Cancelling the dialog ends Save without saving; a chosen level replaces
                        // any remembered one for this product and marks the state for storing.
                        selectedStockLevel = SelectStockLevel(filter);
                        if (selectedStockLevel == null)
                        {
                            return;
                        }

                        // clean stock level selection
                        _screenState.SelectedStockLevels.RemoveAll(sl =>
                            sl.Product.Id == packagingMaterialProductId);

                        _screenState.SelectedStockLevels.Add(selectedStockLevel);
                        isScreenStateDirty = true;
                    }
                }

                // Consumes the material from the chosen stock level in the warehouse and
                // attributes it to this line's pallet.
                var packagingMaterialAllocation = new PackagingMaterialAllocation()
                {
                    OriginLocation = SelectedWarehouse,
                    DestinationLocation = SelectedWarehouse,
                    OriginHandlingUnit = selectedStockLevel.HandlingUnit,
                    DestinationHandlingUnit = handlingUnit,
                    Lot = selectedStockLevel.Lot,
                    Product = selectedStockLevel.Product,
                    // Quantities are per-line, not for entire document
                    Quantity = packagingMaterial.RequiredQuantity,
                    UOM = packagingMaterial.UOM,
                    StockMovementType = StockMovementType.ProductionConsumption,
                };

                document.PackagingMaterialAllocations.Add(packagingMaterialAllocation);
            }

            #endregion

            documentLine.DocumentLineAllocations = [documentLineAllocation];

            document.DocumentLines.Add(documentLine);
        }

        #endregion

        if (!ValidateDocument(document)) return;

        // The returned instance replaces the local one so its Id is available for syncing and
        // printing; exceptions from saving are not caught here.
        document = await _documentService.SaveDocumentAsync(document);

        // Sync runs before the screen state is stored and labels are printed.
        await _documentSynchronizer.TrySyncDocument(document.Id.Value);


        // Written only when a new stock level was picked in this save; failures are logged and the
        // saved document stands.
        if (isScreenStateDirty)
        {
            try
            {
                _terminalState.SetState(_screenState);
                await _terminalStateService.SaveAsync(_terminalState);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Erro ao gravar estado do ecra");
            }
        }
        

        #region Print

        // Prints pallet labels for the saved document with the terminal's printer, report and copy
        // count; a failure shows a warning and the success message still follows.
        try
        {
            await _documentPrintingService.PrintPalletLabels(
                document.Id.Value,
                _terminal.PalletLabelPrinter,
                _terminal.PalletLabelReport,
                _terminal.PalletLabelNumCopies
            );
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Erro impressão");
            _messageDialogService.Show(
                e.Message,
                "Erro impressão",
                MessageDialogButton.OK,
                MessageDialogIcon.Warning);
        }

        #endregion

        _messageDialogService.Show(
            "Documento criado com sucesso",
            "Sucesso",
            MessageDialogButton.OK,
            MessageDialogIcon.Information);
    }

    /// <summary>
    /// Enables the Save command; re-evaluated when pavilion, warehouse, product, pack spec product,
    /// expiration days or quantity change. The employee is not part of it and is checked by
    /// Validate.
    /// </summary>
    public bool CanSave()
    {
        return
            SelectedPavilion != null &&
            SelectedWarehouse != null &&
            SelectedProduct != null &&
            SelectedPackSpecProduct != null &&
            ExpirationDays > 0 &&
            Quantity > decimal.Zero;
    }

    /// <summary>
    /// Shows the stock level search dialog preset with the filter; returns null unless the dialog
    /// closes with true and holds a result.
    /// </summary>
    private StockLevel? SelectStockLevel(InventoryFilter? filter = null)
    {
        bool? dialogResult = null;
        StockLevel? result = null;

        var dialog = new StockLevelSearchDialog(filter);

        dialogResult = dialog.ShowDialog();
        result = dialog.Result;

        if (dialogResult is not true || result is null)
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// Both refreshes start without awaiting, and each one handles its own errors.
    /// </summary>
    partial void OnSelectedPavilionChanged(Location oldValue, Location newValue)
    {
        RefreshProducts();
        RefreshWarehouses();
    }

    /// <summary>
    /// Reloads packaging requirements for the new warehouse; overlapping reloads are settled by the
    /// version check.
    /// </summary>
    partial void OnSelectedWarehouseChanged(Location oldValue, Location newValue)
    {
        RefreshPackagingMaterialStocks();
    }

    /// <summary>
    /// A new pack spec product changes both the per-line quantity and the materials needed, so
    /// stock is reloaded.
    /// </summary>
    partial void OnSelectedPackSpecProductChanged(PackSpecProduct oldValue, PackSpecProduct newValue)
    {
        RefreshPackagingMaterialStocks();
    }
    
    /// <summary>
    /// Each edit of Quantity starts a reload, so typing triggers overlapping calls of which only
    /// the most recently started keeps its results.
    /// </summary>
    partial void OnQuantityChanged(decimal oldValue, decimal newValue)
    {
        RefreshPackagingMaterialStocks();
    }
}
