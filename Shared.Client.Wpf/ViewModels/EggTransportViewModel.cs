/*
 * Drives a screen that moves raw-egg handling units from an origin location under the terminal's
 * building to a destination location outside that building, then saves, syncs and prints a
 * transport document. The constructor resolves services, registers entity-change handlers and
 * starts InitializeAsync, which loads lookup codes, employees, the terminal, drivers, vehicles,
 * handling units and locations and then preselects defaults. Handling units move between
 * AvailableHandlingUnits and SelectedHandlingUnits through commands, double-clicks or scanned
 * barcodes fed to ProcessText. Changing the origin clears the selection and reloads both the
 * available units and the destinations, with version counters dropping stale async results. Save
 * validates the form, builds document lines and packaging allocations from each selected unit's
 * raw stock levels, persists the document, tries to sync it and prints it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Reporting.Interfaces;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Shared.Client.Wpf.ViewModels;

public partial class EggTransportViewModel : ObservableObject
{
    /// <summary>
    /// Every service below is resolved once in the constructor through ServiceLocator and kept for
    /// the life of the view model.
    /// </summary>
    private readonly IEntityEventStore _entityEventStore;
    private readonly IDocumentSynchronizer _documentSynchronizer;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly SessionManager _sessionManager;
    private readonly IUserService _userService;
    private readonly IDocumentLineService _documentLineService;
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly IDocumentService _documentService;
    private readonly IDriverService _driverService;
    private readonly IEmployeeService _employeeService;
    private readonly IHandlingUnitService _handlingUnitService;
    private readonly IInventoryService _inventoryService;
    private readonly ILocationService _locationService;
    private readonly ILogger<EggTransportViewModel> _logger;
    private readonly ILotService _lotService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductTypeService _productTypeService;
    private readonly ISeriesService _seriesService;
    private readonly ITerminalService _terminalService;
    private readonly IVehicleService _vehicleService;
    private readonly IReportFileService _reportFileService;
    private readonly IUIThreadHelper _uiThreadHelper;

    /// <summary>
    /// Moves the first available unit whose HandlingUnitIdentifier matches the code exactly.
    /// Unknown codes do nothing, and so do codes already selected, because selected units are no
    /// longer in AvailableHandlingUnits.
    /// </summary>
    public void ProcessBarcode(string lpnToMove)
    {
        var handlingUnit = AvailableHandlingUnits.FirstOrDefault(hu => hu.HandlingUnitIdentifier == lpnToMove);

        if (handlingUnit != null)
        {
            AvailableHandlingUnits.Remove(handlingUnit);
            SelectedHandlingUnits.Add(handlingUnit);
        }
    }

    /// <summary>
    /// Checks the fully built document in ValidateDocument, after the form-level checks in Validate
    /// have passed.
    /// </summary>
    private readonly DocumentValidator _documentValidator = new();

    /// <summary>
    /// Scanner input arrives in pieces: chunks are appended to _buffer until one ends with a
    /// carriage return, and then the buffered text is handed to ProcessBarcode. For example, "A",
    /// "B", "C" and then "\r" yields the code "ABC". The buffer is reset before processing so the
    /// next scan starts empty.
    /// </summary>
    public void ProcessText(string text)
    {
        if (text.EndsWith('\r'))
        {
            var barcode = _buffer;
            _buffer = string.Empty;
            ProcessBarcode(barcode);
        }
        else
        {
            _buffer += text;
        }
    }

    /// <summary>
    /// Holds the characters received since the last carriage return.
    /// </summary>
    private string _buffer = string.Empty;

    #region Notify Properties

    /// <summary>
    /// These are filled by InitializeAsync and RefreshTerminal and read later by Save and Reprint
    /// with null-forgiving operators, so those calls assume initialization succeeded.
    /// </summary>
    private TerminalModel? _terminal;
    private Series? _terminalSeries;
    /// <summary>
    /// After RefreshTerminal this holds the parent of the terminal's location when one exists,
    /// otherwise that location itself; origin locations are its children.
    /// </summary>
    private Location? _terminalBuilding;
    private DocumentType? _gtDocumentType;
    private User? _user;
    private DocumentStatus? _inTransitDocumentStatus;
    private ProductType? _rawEggProductType;
    private List<DocumentStatus> _documentStatuses = new();
    /// <summary>
    /// Set while RefreshOriginLocations repopulates the list, so that clearing and reselecting do
    /// not each fire the origin-change handler.
    /// </summary>
    private bool _restoringOriginLocation;
    /// <summary>
    /// Incremented at the start of each RefreshAvailableHandlingUnits call. A call whose fetch ends
    /// after a newer call has started sees a mismatch and discards its results: call 1 takes 1,
    /// call 2 takes 2, call 1 returns and 1 != 2, so its results are dropped.
    /// </summary>
    private int _refreshVersion;
    /// <summary>
    /// Same stale-result guard as _refreshVersion, used by RefreshDestinationLocations.
    /// </summary>
    private int _destinationRefreshVersion;

    [ObservableProperty] public partial ObservableCollection<Employee> Employees { get; set; } = new();
    [ObservableProperty] public partial Location? SelectedOriginLocation { get; set; }
    [ObservableProperty] public partial Location? SelectedDestinationLocation { get; set; }
    [ObservableProperty] public partial Driver? SelectedDriver { get; set; }
    [ObservableProperty] public partial Vehicle? SelectedVehicle { get; set; }
    [ObservableProperty] public partial DateTime? SelectedDate { get; set; }
    [ObservableProperty] public partial TimeSpan? SelectedTime { get; set; }
    [ObservableProperty] public partial Employee? SelectedEmployee { get; set; }
    [ObservableProperty] public partial ObservableCollection<Location> OriginLocations { get; set; } = new();
    /// <summary>
    /// Grouping is configured in the constructor; the view wraps OriginLocations.
    /// </summary>
    [ObservableProperty] public partial CollectionViewSource OriginLocationsView { get; set; }
    [ObservableProperty] public partial ObservableCollection<Location> DestinationLocations { get; set; } = new();
    [ObservableProperty] public partial CollectionViewSource DestinationLocationsView { get; set; }
    [ObservableProperty] public partial ObservableCollection<Driver> Drivers { get; set; } = new();
    [ObservableProperty] public partial ObservableCollection<Vehicle> Vehicles { get; set; } = new();

    /// <summary>
    /// Re-evaluates whether SelectCurrentCommand is enabled each time the highlighted available
    /// unit changes.
    /// </summary>
    [NotifyCanExecuteChangedFor(nameof(SelectCurrentCommand))]
    [ObservableProperty] public partial HandlingUnit? SelectedAvailableHandlingUnit { get; set; }
    [ObservableProperty] public partial ObservableCollection<HandlingUnit> AvailableHandlingUnits { get; set; } = new();

    /// <summary>
    /// Re-evaluates whether UnselectCurrentCommand is enabled each time the highlighted selected
    /// unit changes.
    /// </summary>
    [NotifyCanExecuteChangedFor(nameof(UnselectCurrentCommand))]
    [ObservableProperty] public partial HandlingUnit? SelectedSelectedHandlingUnit { get; set; }
    [ObservableProperty] public partial ObservableCollection<HandlingUnit> SelectedHandlingUnits { get; set; } = new();

    /// <summary>
    /// The selected units belong to the previous origin, so they are dropped. Available units and
    /// destinations are then reloaded for the new origin, because destinations exclude the origin's
    /// building. This is skipped while RefreshOriginLocations restores a selection.
    /// </summary>
    partial void OnSelectedOriginLocationChanged(Location? oldValue, Location? newValue)
    {
        if (_restoringOriginLocation) { return; }

        SelectedHandlingUnits.Clear();
        RefreshAvailableHandlingUnits();
        RefreshDestinationLocations();
    }

    /// <summary>
    /// Picks the driver's assigned vehicle when it is in the loaded Vehicles list; otherwise the
    /// current vehicle is kept.
    /// </summary>
    partial void OnSelectedDriverChanged(Driver? value)
    {
        if (value is null) { return; }
        if (value.VehicleId is null) { return; }

        var vehicle = Vehicles.FirstOrDefault(v => v.Id == value.VehicleId);

        if (vehicle is not null)
        {
            SelectedVehicle = vehicle;
        }
    }

    /// <summary>
    /// Picks the driver linked to the employee. Through OnSelectedDriverChanged this can also
    /// change the vehicle, so one employee choice can cascade to both the driver and the vehicle.
    /// </summary>
    partial void OnSelectedEmployeeChanged(Employee? value)
    {
        if (value is null) { return; }

        var driver = Drivers.FirstOrDefault(d => d.EmployeeId == value.Id);

        if (driver is not null)
        {
            SelectedDriver = driver;
        }
    }

    #endregion

    #region Constructor and Destructors

    public EggTransportViewModel()
    {
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _documentSynchronizer = ServiceLocator.GetRequiredService<IDocumentSynchronizer>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _sessionManager = ServiceLocator.GetRequiredService<SessionManager>();
        _userService = ServiceLocator.GetRequiredService<IUserService>();
        _documentLineService = ServiceLocator.GetRequiredService<IDocumentLineService>();
        _documentStatusService = ServiceLocator.GetRequiredService<IDocumentStatusService>();
        _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _driverService = ServiceLocator.GetRequiredService<IDriverService>();
        _employeeService = ServiceLocator.GetRequiredService<IEmployeeService>();
        _handlingUnitService = ServiceLocator.GetRequiredService<IHandlingUnitService>();
        _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
        _locationService = ServiceLocator.GetRequiredService<ILocationService>();
        _logger = ServiceLocator.GetRequiredService<ILogger<EggTransportViewModel>>();
        _lotService = ServiceLocator.GetRequiredService<ILotService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
        _seriesService = ServiceLocator.GetRequiredService<ISeriesService>();
        _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
        _vehicleService = ServiceLocator.GetRequiredService<IVehicleService>();
        _reportFileService = ServiceLocator.GetRequiredService<IReportFileService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();


        // Reacts only to changes of this view model's own terminal, and ignores events that arrive
        // before the terminal is loaded.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Terminal>>(async evt =>
        {
            if (_terminal is null) { return; }
            if (_terminal.Id != evt.Entity.Id) { return; }
            await RefreshTerminal();
        });
        // Other documents can consume stock. The available list is reloaded first, and
        // RefreshSelectedLines then keeps only the selected units that are still available.
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Document>>(async evt =>
        {
            await RefreshAvailableHandlingUnits();
            await RefreshSelectedLines();
        });
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Location>>(async evt =>
        {
            await RefreshLocations();
        });
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Driver>>(async evt =>
        {
            await RefreshDrivers();
        });
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Vehicle>>(async evt =>
        {
            await RefreshVehicles();
        });
        _entityEventStore.RegisterHandler<EntitiesChangedEvent<Employee>>(async (evt) =>
        {
            await RefreshEmployees();
        });

        // SelectAll and UnselectAll are enabled only for non-empty lists, so their CanExecute is
        // re-checked on every change to those lists.
        AvailableHandlingUnits.CollectionChanged += (s, e) => SelectAllCommand.NotifyCanExecuteChanged();
        SelectedHandlingUnits.CollectionChanged += (s, e) => UnselectAllCommand.NotifyCanExecuteChanged();

        // Groups the location lists by the parent's name, evaluated as a binding path. For that
        // reason the location queries ask for Parent to be included.
        OriginLocationsView = new CollectionViewSource();
        OriginLocationsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent.Name"));
        OriginLocationsView.Source = OriginLocations;

        DestinationLocationsView = new CollectionViewSource();
        DestinationLocationsView.GroupDescriptions.Add(new PropertyGroupDescription("Parent.Name"));
        DestinationLocationsView.Source = DestinationLocations;



        // These form the default dispatch moment; Save combines the date part with the time of
        // day.
        SelectedDate = DateTime.Today;
        SelectedTime = DateTime.Now.TimeOfDay;



        // The constructor does not await this, so it returns before data is loaded. Failures are
        // caught and shown inside InitializeAsync.
        InitializeAsync().ConfigureAwait(false);
    }
    #endregion

    /// <summary>
    /// The order matters. The raw-egg product type must be known before handling units are fetched,
    /// and RefreshTerminal must run before RefreshLocations because the origin filter uses
    /// _terminalBuilding. Any failing step, including a missing lookup code, stops the remaining
    /// steps and is logged and shown.
    /// </summary>
    async Task InitializeAsync()
    {
        try
        {
            var documentTypes = await _documentTypeService.GetAllAsync();
            // First throws when no type has this code; the catch below reports it.
            _gtDocumentType = documentTypes.First(d => d.Code == "GT");

            var productTypes = await _productTypeService.GetAllAsync();
            _rawEggProductType = productTypes.First(d => d.Code == "rawegg");

            _documentStatuses = await _documentStatusService.GetAllAsync();
            _inTransitDocumentStatus = _documentStatuses.First(ds => ds.Code == "in_transit");

            await RefreshEmployees();
            await RefreshTerminal();
            await RefreshData();
            await RefreshLocations();

            // Setting the origin fires its change handler, which reloads the handling units and
            // destinations for that origin.
            SelectedOriginLocation = OriginLocations.FirstOrDefault();
            SelectedDestinationLocation = DestinationLocations.FirstOrDefault();
            SelectedDriver = Drivers.FirstOrDefault();
            SelectedVehicle = Vehicles.FirstOrDefault();

            // Assumes the session has a user ID; .Value on a null ID throws, and the catch below
            // reports it.
            var user = await _userService.FindByIdAsync(_sessionManager.UserId!.Value);

            if (user is null)
            {
                throw new Exception("Utilizador não encontrado");
            }

            _user = user;

            // Prefers the employee linked to the logged-in user and falls back to the first
            // employee. Through the change handlers this may also select a driver and a vehicle.
            var employee = Employees.FirstOrDefault(e => e.UserId == _user.Id);

            if (employee is not null)
            {
                SelectedEmployee = employee;
            }
            else
            {
                SelectedEmployee = Employees.FirstOrDefault();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro - StockEntryViewModel.InitializeAsync");
            _messageDialogService.Show(ex.Message, "Erro - TransportViewModel.InitializeAsync");
        }
    }

    #region Protected
    /// <summary>
    /// Loads the terminal, its series and its location. When that location has a parent,
    /// _terminalBuilding is replaced by the parent. The terminal must have series and location IDs,
    /// because .Value on null throws.
    /// </summary>
    protected async Task RefreshTerminal()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var terminal = await _terminalService.FindByIdAsync(_sessionManager.TerminalId!.Value);
            _terminal = new TerminalModel(terminal);

            _terminalSeries = await _seriesService.FindByIdAsync(_terminal.SeriesId!.Value);

            _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId!.Value);

            if (_terminalBuilding.ParentId is not null)
            {
                var factory = await _locationService.FindByIdAsync(_terminalBuilding.ParentId!.Value);

                if (factory is null)
                {
                    throw new Exception("Edificio não encontrado");
                }

                _terminalBuilding = factory;
            }

        });

    }
    /// <summary>
    /// Starts the three refreshes together; WhenAll waits for all of them and rethrows a failure.
    /// </summary>
    protected async Task RefreshData()
    {
        await Task.WhenAll(
            RefreshDrivers(),
            RefreshVehicles(),
            RefreshAvailableHandlingUnits()
        );
    }
    /// <summary>
    /// The selection is remembered by Id, the list is rebuilt, and the selection is then looked up
    /// again in the new list. If the driver is gone, the selection stays null. Reselecting fires
    /// OnSelectedDriverChanged, which can reset the vehicle.
    /// </summary>
    protected async Task RefreshDrivers()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var drivers = await _driverService.GetAllAsync();

            var selectedDriverId = SelectedDriver?.Id;

            Drivers.Clear();
            foreach (var driver in drivers)
            {
                Drivers.Add(driver);
            }

            SelectedDriver = null;

            if (selectedDriverId is not null)
            {
                SelectedDriver = Drivers.FirstOrDefault(p => p.Id == selectedDriverId);
            }

        });
    }
    /// <summary>
    /// Same rebuild-and-reselect-by-Id pattern as RefreshDrivers.
    /// </summary>
    protected async Task RefreshVehicles()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var vehicles = await _vehicleService.GetAllAsync();

            var selectedVehicleId = SelectedVehicle?.Id;

            Vehicles.Clear();
            foreach (var vehicle in vehicles)
            {
                Vehicles.Add(vehicle);
            }

            SelectedVehicle = null;

            if (selectedVehicleId is not null)
            {
                SelectedVehicle = Vehicles.FirstOrDefault(p => p.Id == selectedVehicleId);
            }

        });
    }
    /// <summary>
    /// Same pattern. Reselecting the employee fires OnSelectedEmployeeChanged, which can also
    /// change the driver.
    /// </summary>
    protected async Task RefreshEmployees()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var employees = await _employeeService.GetAllAsync();

            var selectedEmployeeId = SelectedEmployee?.Id;

            Employees.Clear();
            foreach (var employee in employees)
            {
                Employees.Add(employee);
            }

            SelectedEmployee = null;

            if (selectedEmployeeId is not null)
            {
                SelectedEmployee = Employees.FirstOrDefault(p => p.Id == selectedEmployeeId);
            }

        });
    }
    /// <summary>
    /// Runs both refreshes concurrently. The destination refresh reads whatever
    /// SelectedOriginLocation holds when it runs.
    /// </summary>
    protected async Task RefreshLocations()
    {
        await Task.WhenAll(
            RefreshOriginLocations(),
            RefreshDestinationLocations()
        );
    }

    /// <summary>
    /// Lists only locations with stock whose parent is the terminal's building, including Parent
    /// for grouping. This needs RefreshTerminal to have set _terminalBuilding.
    /// </summary>
    protected async Task RefreshOriginLocations()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(async () =>
        {
            var locations = await _locationService.GetAllAsync(
                new LocationFilter
                {
                    HasStock = true,
                    ParentId = _terminalBuilding!.Id!.Value
                }, new string[] { 
                    nameof(Location.Parent) 
                });

            var selectedLocationId = SelectedOriginLocation?.Id;

            // Suppresses the origin-change handler during the clear and the reselect below.
            _restoringOriginLocation = true;
            OriginLocations.Clear();
            foreach (var location in locations)
            {
                OriginLocations.Add(location);
            }

            SelectedOriginLocation = null;

            if (selectedLocationId is not null)
            {
                SelectedOriginLocation = OriginLocations.FirstOrDefault(p => p.Id == selectedLocationId);
            }

            _restoringOriginLocation = false;

            // Runs the handler once by hand only when the selection's Id actually changed. For
            // example, if previous Id 7 no longer has stock, the selection becomes null and 7 !=
            // null, so the units are cleared and reloaded. If 7 is still listed, nothing is
            // reloaded and the chosen units are kept.
            if (SelectedOriginLocation?.Id != selectedLocationId)
            {
                OnSelectedOriginLocationChanged(null, SelectedOriginLocation);
            }

        });
    }
    /// <summary>
    /// Clears the list, then loads locations that have stock and can receive eggs, minus those in
    /// the origin's building. The previous destination is kept by Id, or the first one is taken.
    /// Without an origin the list stays empty.
    /// </summary>
    protected async Task RefreshDestinationLocations()
    {
        var version = ++_destinationRefreshVersion;

        try
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                DestinationLocations.Clear();

                if (SelectedOriginLocation == null)
                {
                    return;
                }


                // The building is the origin's parent, or the origin itself if it has none. For
                // example, origin 12 with parent 3 gives buildingId 3, so every location whose
                // ParentId is 3 is excluded.
                var buildingId = SelectedOriginLocation!.ParentId ?? SelectedOriginLocation!.Id!.Value;

                var locations = (await _locationService.GetAllAsync(new LocationFilter { HasStock = true, CanReceiveEggs = true }, new[] { nameof(Location.Parent) })).ToList().Where(l => l.ParentId != buildingId);

                // A newer call started during the fetch, so this result is stale and dropped.
                if (version != _destinationRefreshVersion) { return; }

                var selectedDestinationLocationId = SelectedDestinationLocation?.Id;

                SelectedDestinationLocation = null;
                DestinationLocations.Clear();
                foreach (var location in locations)
                {
                    DestinationLocations.Add(location);
                }
                if (selectedDestinationLocationId is not null)
                {
                    SelectedDestinationLocation = DestinationLocations.FirstOrDefault(w => w.Id == selectedDestinationLocationId);
                }


                if (SelectedDestinationLocation is null)
                {
                    SelectedDestinationLocation = DestinationLocations.FirstOrDefault();
                }

            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro - EggTransportViewModel.RefreshDestinationLocations");
            _messageDialogService.Show(ex.Message, "Erro - EggTransportViewModel.RefreshDestinationLocations");
        }
    }
    /// <summary>
    /// Replaces the available list with the raw-egg handling units in the current origin and
    /// restores the highlighted unit by Id. Without an origin the list is simply cleared.
    /// _rawEggProductType must already be loaded.
    /// </summary>
    protected async Task RefreshAvailableHandlingUnits()
    {
        var version = ++_refreshVersion;

        try
        {
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {

                if (SelectedOriginLocation is null)
                {
                    AvailableHandlingUnits.Clear();
                    return;
                }

                var handlingUnits = await _inventoryService.GetHandlingUnitsInLocationAsync(
                    SelectedOriginLocation.Id!.Value,
                    _rawEggProductType!.Id,
                    null);

                // A newer call started during the fetch; its results win.
                if (version != _refreshVersion) { return; }

                var selectedAvailableHandlingUnitId = SelectedAvailableHandlingUnit?.Id;

                AvailableHandlingUnits.Clear();
                foreach (var handlingUnit in handlingUnits)
                {
                    AvailableHandlingUnits.Add(handlingUnit);
                }

                if (selectedAvailableHandlingUnitId is not null)
                {
                    SelectedAvailableHandlingUnit = AvailableHandlingUnits.FirstOrDefault(l => l.Id == selectedAvailableHandlingUnitId);
                }

                SelectAllCommand.NotifyCanExecuteChanged();

            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro - EggTransportViewModel.RefreshAvailableHandlingUnits");
            _messageDialogService.Show(ex.Message, "Erro - EggTransportViewModel.RefreshAvailableHandlingUnits");
        }
    }
    /// <summary>
    /// Rebuilds the selected list from the freshly loaded available list. Units present in both,
    /// matched by Id, are kept using the new instances and removed from the available list;
    /// selected units that disappeared are dropped. For example, selected {A, B} and available {A,
    /// C} become selected {A} and available {C}.
    /// </summary>
    protected async Task RefreshSelectedLines()
    {
        await _uiThreadHelper.RunOnUIThreadAsync(() =>
        {
            var selectedSelectedHandlingUnitId = SelectedSelectedHandlingUnit?.Id;

            // A copy is taken because SelectedHandlingUnits is cleared before the comparison.
            var previouslySelected = new ObservableCollection<HandlingUnit>(SelectedHandlingUnits);

            SelectedHandlingUnits.Clear();

            foreach (var handlingUnit in AvailableHandlingUnits)
            {
                if (previouslySelected.Any(l => l.Id == handlingUnit.Id))
                {
                    SelectedHandlingUnits.Add(handlingUnit);
                }
            }

            foreach (var handlingUnit in SelectedHandlingUnits)
            {
                AvailableHandlingUnits.Remove(handlingUnit);
            }

            if (selectedSelectedHandlingUnitId is not null)
            {
                SelectedSelectedHandlingUnit = SelectedHandlingUnits.FirstOrDefault(l => l.Id == selectedSelectedHandlingUnitId);
            }

        });
    }

    #endregion

    #region Commands 

    /// <summary>
    /// Moves units from the front of the available list until it is empty, keeping their order in
    /// the selected list.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSelectAll))]
    public void SelectAll()
    {
        while (true)
        {
            var handlingUnit = AvailableHandlingUnits.FirstOrDefault();

            if (handlingUnit is null)
            {
                break;
            }

            SelectedHandlingUnits.Add(handlingUnit);
            AvailableHandlingUnits.Remove(handlingUnit);
        }
    }
    public bool CanSelectAll()
    {
        return AvailableHandlingUnits.Count > 0;
    }

    /// <summary>
    /// Returned units are appended to the end of the available list, so that list may no longer be
    /// in its loaded order.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanUnselectAll))]
    public void UnselectAll()
    {
        while (true)
        {
            var handlingUnit = SelectedHandlingUnits.FirstOrDefault();

            if (handlingUnit is null)
            {
                break;
            }

            AvailableHandlingUnits.Add(handlingUnit);
            SelectedHandlingUnits.Remove(handlingUnit);
        }
    }
    public bool CanUnselectAll()
    {
        return SelectedHandlingUnits.Count > 0;
    }

    /// <summary>
    /// After the move, the unit now at the same index is highlighted, or the last one if the
    /// removed unit was last. With 5 units, removing index 4 gives newIdx min(4, 3) = 3, while
    /// removing index 2 gives 2, the following unit. An empty list gives -1, and nothing is
    /// highlighted.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSelectCurrent))]
    public void SelectCurrent()
    {
        if (SelectedAvailableHandlingUnit is null) { return; }

        var idx = AvailableHandlingUnits.IndexOf(SelectedAvailableHandlingUnit!);

        SelectedHandlingUnits.Add(SelectedAvailableHandlingUnit!);
        AvailableHandlingUnits.Remove(SelectedAvailableHandlingUnit!);

        var newIdx = Math.Min(idx, AvailableHandlingUnits.Count - 1);

        if (newIdx >= 0)
        {
            SelectedAvailableHandlingUnit = AvailableHandlingUnits[newIdx];
        }
    }
    public bool CanSelectCurrent()
    {
        return SelectedAvailableHandlingUnit is not null;
    }

    /// <summary>
    /// Mirror of SelectCurrent. The returned unit goes to the end of the available list, and the
    /// highlight stays at the same index in the selected list.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanUnselectCurrent))]
    public void UnselectCurrent()
    {
        if (SelectedSelectedHandlingUnit is null) { return; }

        var idx = SelectedHandlingUnits.IndexOf(SelectedSelectedHandlingUnit);

        AvailableHandlingUnits.Add(SelectedSelectedHandlingUnit!);
        SelectedHandlingUnits.Remove(SelectedSelectedHandlingUnit);

        var newIdx = Math.Min(idx, SelectedHandlingUnits.Count - 1);

        if (newIdx >= 0)
        {
            SelectedSelectedHandlingUnit = SelectedHandlingUnits[newIdx];
        }
    }
    public bool CanUnselectCurrent()
    {
        return SelectedSelectedHandlingUnit is not null;
    }

    [RelayCommand]
    public void AvailableGridDoubleClick()
    {
        SelectCurrent();
    }

    [RelayCommand]
    public void SelectedGridDoubleClick()
    {
        UnselectCurrent();
    }

    /// <summary>
    /// Opens the reprint dialog with the document type, the terminal's printer and report, and the
    /// destination choices. The dialog is built by a factory resolved from ServiceLocator. This
    /// needs the terminal and the document type from initialization.
    /// </summary>
    [RelayCommand]
    public async Task Reprint()
    {

        var vmReprint = new ReprintDocumentViewModel
        (
            _gtDocumentType!,
            _terminal!.DocumentPrinter,
            _terminal!.DocumentReport,
            DestinationLocations.ToList(),
            SelectedDestinationLocation
        );

        var view = ServiceLocator.GetRequiredService<Func<ReprintDocumentViewModel, Interfaces.IReprintDocumentDialog>>()(vmReprint);
        view.ShowDialog();

        await Task.CompletedTask;
    }

    /// <summary>
    /// Checks the form in a fixed order and shows only the first failure, so one attempt reports a
    /// single problem. No asynchronous work is done here.
    /// </summary>
    protected async Task<bool> Validate()
    {
        if (SelectedEmployee is null)
        {
            _messageDialogService.Show("Funcionário vazio ou inválido", "Erro validação");
            return await Task.FromResult(false);
        }

        if (SelectedOriginLocation is null)
        {
            _messageDialogService.Show("Pavilhao origem vazio ou inválido", "Erro validação");
            return false;
        }

        if (SelectedDestinationLocation is null)
        {
            _messageDialogService.Show("Armazem destino vazio ou inválido", "Erro validação");
            return false;
        }

        if (SelectedDriver is null)
        {
            _messageDialogService.Show("Motorista vazio ou inválido", "Erro validação");
            return false;
        }

        if (SelectedVehicle is null)
        {
            _messageDialogService.Show("Viatura vazia ou inválida", "Erro validação");
            return false;
        }

        if (SelectedDate is null || SelectedTime is null)
        {
            _messageDialogService.Show("Data ou hora vazia ou inválida", "Erro validação");
            return false;
        }
        if (SelectedHandlingUnits.Count == 0)
        {
            _messageDialogService.Show("Sem items selecionados", "Erro validação");
            return false;
        }

        return await Task.FromResult(true);
    }
    /// <summary>
    /// Runs the DocumentValidator on the built document and shows its Reason on failure.
    /// </summary>
    protected bool ValidateDocument(Document document)
    {
        var result = _documentValidator.Validate(document);
        if (!result.IsValid)
        {
            _messageDialogService.Show(result.Reason, "Erro validação");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds one line per product. The quantity is summed over that product's stock levels, and
    /// the product and UOM are taken from the group's first entry. Each stock level becomes an
    /// allocation whose origin and destination handling unit are the same, so the unit moves whole.
    /// For example, (P1, 10), (P1, 5) and (P2, 3) give P1 with quantity 15 and two allocations, and
    /// P2 with quantity 3. LineNumber 1 is replaced by Save.
    /// </summary>
    protected async Task<List<DocumentLine>> GenerateDocumentLines(List<RawStockLevel> stockLevels)
    {

        var groupedByProduct = stockLevels.GroupBy(c => c.Product.Id!.Value).ToDictionary(g => g.Key, g => g.ToList());
        var documentLines = new List<DocumentLine>();

        foreach (var (_, hus) in groupedByProduct)
        {
            var uom = hus[0].UOM!;
            var product = hus[0].Product!;
            var documentLine = new DocumentLine
            {
                LineNumber = 1,
                Product = product,
                UOM = uom,
                Quantity = hus.Sum(c => c.Quantity),
            };
            documentLine.DocumentLineAllocations = new();

            foreach (var hu in hus)
            {
                var allocation = new DocumentLineAllocation
                {
                    OriginLocation = SelectedOriginLocation,
                    DestinationLocation = SelectedDestinationLocation,
                    Product = hu.Product,
                    Quantity = hu.Quantity,
                    Lot = hu.Lot,
                    OriginHandlingUnit = hu.HandlingUnit,
                    DestinationHandlingUnit = hu.HandlingUnit,
                    UOM = hu.UOM,
                };
                documentLine.DocumentLineAllocations.Add(allocation);
            }
            documentLines.Add(documentLine);
        }

        await Task.CompletedTask;

        return documentLines;
    }

    /// <summary>
    /// Yields one Transport allocation per stock level. The product grouping only orders the output
    /// by product and changes neither the count nor the contents.
    /// </summary>
    protected async Task<List<PackagingMaterialAllocation>> GeneratePackaginMaterialAllocations(List<RawStockLevel> stockLevels)
    {
        var groupedByProduct = stockLevels.GroupBy(c => c.Product.Id!.Value)
                                    .ToDictionary(g => g.Key, g => g.ToList());

        var packagingMaterialAllocations = new List<PackagingMaterialAllocation>();

        foreach (var (_, hus) in groupedByProduct)
        {
            foreach (var hu in hus)
            {
                var allocation = new PackagingMaterialAllocation
                {
                    OriginLocation = SelectedOriginLocation,
                    DestinationLocation = SelectedDestinationLocation,
                    Product = hu.Product,
                    Quantity = hu.Quantity,
                    Lot = hu.Lot,
                    OriginHandlingUnit = hu.HandlingUnit,
                    DestinationHandlingUnit = hu.HandlingUnit,
                    UOM = hu.UOM,
                    StockMovementType = Data.Entities.Enums.StockMovementType.Transport,
                };
                packagingMaterialAllocations.Add(allocation);
            }
        }

        await Task.CompletedTask;

        return packagingMaterialAllocations;
    }
    #endregion

    /// <summary>
    /// Validates the form, builds the document from the selections and each selected unit's stock,
    /// validates it, then saves, syncs and prints it. DispatchDate joins the chosen day at midnight
    /// with the chosen time, so a time of 14:30 gives that day at 14:30.
    /// </summary>
    [RelayCommand]
    public async Task Save()
    {
        if (await Validate() == false) { return; }

        var document = new Document
        {
            Series = _terminalSeries!,
            DocumentType = _gtDocumentType!,
            DocumentStatus = _inTransitDocumentStatus!,
            Date = DateTime.Now,
            DispatchDate = SelectedDate!.Value.Date + SelectedTime!.Value,
            DestinationLocation = SelectedDestinationLocation,
            OriginLocation = SelectedOriginLocation,
            Driver = SelectedDriver,
            Vehicle = SelectedVehicle,
            CreatedByEmployeeId = SelectedEmployee!.Id,
            CreatedByUserId = _user!.Id,
        };

        List<DocumentLine> documentLines = new();
        List<PackagingMaterialAllocation> packagingMaterialAllocations  = new();
        
        // Iterates over a snapshot of the selection. For each unit the stock is split by status:
        // Product feeds document lines, PackagingMaterial feeds allocations, and any other status
        // is ignored.
        foreach (var handlingUnit in SelectedHandlingUnits.ToList())
        {
            var stockLevels = await _inventoryService.GetRawStockLevelsAsync(
                new InventoryFilter
                {
                    HandlingUnitId = handlingUnit.Id,
                });
            var stockLevelsProduct = stockLevels.Where(hu => hu.Status == Data.Entities.Enums.StockStatus.Product).ToList();
            var packagingHandlingUnitContents = stockLevels.Where(hu => hu.Status == Data.Entities.Enums.StockStatus.PackagingMaterial).ToList();

            foreach (var item in await GenerateDocumentLines(stockLevelsProduct))
            {
                // Numbers the lines across all units. A first unit giving 2 lines gets 1 and 2,
                // and a next unit giving 1 line gets 3. The same product in two units yields two
                // lines, because grouping is done per unit.
                item.LineNumber = documentLines.Count + 1;
                documentLines.Add(item);
            }

            foreach (var item in await GeneratePackaginMaterialAllocations(packagingHandlingUnitContents))
            {
                packagingMaterialAllocations.Add(item);
            }




        }

        document.DocumentLines = documentLines;
        document.PackagingMaterialAllocations = packagingMaterialAllocations;

        // Nothing is persisted if the built document fails validation.
        if (ValidateDocument(document) == false) { return; }

        // The saved document's Id is what the sync and print calls use.
        document = await _documentService.SaveDocumentAsync(document);
        // A failed sync does not stop the flow; its outcome is passed on to the print call.
        var syncResult = await _documentSynchronizer.TrySyncDocument(document.Id!.Value);

        // Print errors are caught separately, so the saved document is still reported as created
        // and the selection is still cleared.
        try
        {
            await _documentPrintingService.PrintDocument(document.Id!.Value, _terminal!.DocumentPrinter, _terminal.DocumentReport, _terminal.DocumentNumCopies, !syncResult);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Erro impressão");
            _messageDialogService.Show(ex.Message, "Erro impressão");
        }

        // Empties the selected list for the next transport; the saved units are not put back into
        // AvailableHandlingUnits.
        SelectedHandlingUnits.Clear();

        _messageDialogService.Show("Documento criado com sucesso", "Sucesso", Ui.Enums.MessageDialogButton.OK, Ui.Enums.MessageDialogIcon.Information);
    }
}
