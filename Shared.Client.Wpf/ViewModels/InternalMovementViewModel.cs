/*
 * Backs a screen that builds an internal movement document: the user picks an origin location,
 * document lines whose allocations land there become available, chosen lines move into
 * SelectedLines, and Save creates a new document whose lines point back to the chosen ones. The
 * constructor pulls services from ServiceLocator, subscribes to entity change events that re-run
 * the refresh methods, and starts InitializeAsync without awaiting it. Each refresh fetches data,
 * then rebuilds the bound collections inside Dispatcher.Invoke and restores the previous selection
 * by Id. Version counters drop results from overlapping refreshes, and _restoringOriginLocation
 * keeps a list rebuild from setting off the origin-change cascade. Scanner text is buffered until
 * a carriage return, and the line with the matching handling unit is then moved into the
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Reporting.Interfaces;
using Shared.Client.Enums;
using Shared.Client.Interfaces;
using Shared.Client.Managers;
using Shared.Client.Services;
using Shared.Client.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;

namespace Shared.Client.Wpf.ViewModels;

public partial class InternalMovementViewModel : ObservableObject
{
    // Services
    private readonly IEntityEventStore _entityEventStore;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly SessionManager _sessionManager;
    private readonly IUserService _userService;
    private readonly IDocumentLineService _documentLineService;
    private readonly IDocumentStatusService _documentStatusService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly IDocumentService _documentService;
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly ISeriesService _seriesService;
    private readonly ITerminalService _terminalService;
    private readonly IReportFileService _reportFileService;

    /// <summary>
    /// Loaded once in InitializeAsync, where the "finished" status is taken from it.
    /// </summary>
    private List<DocumentStatus> _documentStatuses = [];

    /// <summary>
    /// Set by RefreshTerminal; Save, Reprint and the terminal change handler read these, so they
    /// stay null until that call completes.
    /// </summary>
    private Terminal? _terminal;
    private Series? _terminalSeries;
    /// <summary>
    /// Ends up as the parent of the terminal's location when that location has one, otherwise the
    /// location itself; RefreshOriginLocations uses its Id as the ParentId filter outside
    /// Masterdata mode.
    /// </summary>
    private Location? _terminalBuilding;

    /// <summary>
    /// Both start null despite the null-forgiving initializers and are only filled by
    /// InitializeAsync, which looks them up by code.
    /// </summary>
    private DocumentType? _msDocumentType = null!;
    private DocumentStatus? _closedDocumentStatus = null!;

    /// <summary>
    /// True while RefreshOriginLocations rebuilds OriginLocations, so the transient null selection
    /// and the re-selection do not clear SelectedLines or reload dependent lists.
    /// </summary>
    private bool _restoringOriginLocation;
    /// <summary>
    /// Each refresh takes a new number before its fetch and discards its result if the counter
    /// moved meanwhile: if call A takes 1 and call B takes 2 before A's fetch returns, A sees 2 !=
    /// 1 and returns without touching the lists.
    /// </summary>
    private int _refreshVersion;
    private int _destinationRefreshVersion;

    // Form Fields
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public Location? selectedOriginLocation;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public Location? selectedDestinationLocation;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public DateTime? selectedDate;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public TimeSpan? selectedTime;


    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public User? selectedUser;

    [ObservableProperty]
    public ObservableCollection<User> users = [];

    [ObservableProperty]
    public ObservableCollection<Location> originLocations = [];

    [ObservableProperty]
    public ObservableCollection<Location> destinationLocations = [];

    [ObservableProperty]
    public ObservableCollection<DocumentLine> availableLines = [];


    // Table Fields
    [ObservableProperty]
    public DocumentLine? selectedAvailableLine;

    /// <summary>
    /// This attribute only fires when the collection instance is replaced, so item additions and
    /// removals are handled by SelectedLines_CollectionChanged.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    public ObservableCollection<DocumentLine> selectedLines = [];

    /// <summary>
    /// Restored by Id in RefreshSelectedLines after the selection is rebuilt from fresh instances.
    /// </summary>
    [ObservableProperty]
    public DocumentLine? selectedSelectedLine;


    public InternalMovementViewModel()
    {
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _sessionManager = ServiceLocator.GetRequiredService<SessionManager>();
        _userService = ServiceLocator.GetRequiredService<IUserService>();
        _documentLineService = ServiceLocator.GetRequiredService<IDocumentLineService>();
        _documentStatusService = ServiceLocator.GetRequiredService<IDocumentStatusService>();
        _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _locationService = ServiceLocator.GetRequiredService<ILocationService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _seriesService = ServiceLocator.GetRequiredService<ISeriesService>();
        _terminalService = ServiceLocator.GetRequiredService<ITerminalService>();
        _reportFileService = ServiceLocator.GetRequiredService<IReportFileService>();

        // Events that arrive before RefreshTerminal has set _terminal, or that concern another
        // terminal, are ignored.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Terminal>>(async (evt) =>
        {
            if (_terminal is null)
                return;
            if (_terminal.Id != evt.Entity.Id)
                return;
            await RefreshTerminal();
        });

        // Available lines are refreshed first because RefreshSelectedLines rebuilds the selection
        // from the current AvailableLines contents.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(async (evt) =>
        {
            await RefreshAvailableLines();
            await RefreshSelectedLines();
        });

        _entityEventStore.RegisterHandler<EntityChangedEvent<Location>>(async (evt) =>
        {
            await RefreshLocations();
        });

        _entityEventStore.RegisterHandler<EntityChangedEvent<User>>(async (evt) =>
        {
            await RefreshUsers();
        });

        // Hooked to the initial collection instance; CanSave depends on the item count, which the
        // property attribute cannot observe.
        SelectedLines.CollectionChanged += SelectedLines_CollectionChanged;
        SelectedDate = DateTime.Today;
        SelectedTime = DateTime.Now.TimeOfDay;
        // Not awaited; InitializeAsync catches its own exceptions and shows them in a dialog.
        InitializeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Only Add and Remove re-query CanSave here.
    /// </summary>
    private void SelectedLines_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        if (args.Action == NotifyCollectionChangedAction.Add ||
            args.Action == NotifyCollectionChangedAction.Remove)
        {
            SaveCommand.NotifyCanExecuteChanged();
        }
    }


    /// <summary>
    /// Order matters: the document type and status are needed by Save, and RefreshTerminal must
    /// finish before RefreshData because origin locations outside Masterdata mode filter on
    /// _terminalBuilding. First throws if no "MS" type or "finished" status exists, and the catch
    /// reports it.
    /// </summary>
    private async Task InitializeAsync()
    {
        try
        {
            var docTypes = await _documentTypeService.GetAllAsync();
            _msDocumentType = (docTypes.First(d => d.Code == "MS"))!;
            _documentStatuses = await _documentStatusService.GetAllAsync();
            _closedDocumentStatus = _documentStatuses.First(ds => ds.Code == "finished");
            await RefreshUsers();
            await RefreshTerminal();
            await RefreshData();
            // No origin is selected before this point, so assigning the first origin runs
            // OnSelectedOriginLocationChanged, which loads available lines and destinations for
            // it.
            SelectedOriginLocation = OriginLocations.FirstOrDefault();
            SelectedDestinationLocation = DestinationLocations.FirstOrDefault();
            // Preselects the session's user only if that user is in the loaded list; otherwise
            // stays null.
            SelectedUser = Users.FirstOrDefault(u => u.Id == _sessionManager.UserId);
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(
                ex.Message,
                "Erro - TransportViewModel.InitializeAsync",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    // Main actions
    protected async Task RefreshTerminal()
    {
        // Requires a session TerminalId and a terminal with SeriesId and LocationId; a missing
        // value makes .Value throw InvalidOperationException.
        _terminal = (await _terminalService.FindByIdAsync(_sessionManager.TerminalId!.Value))!;
        _terminalSeries = (await _seriesService.FindByIdAsync(_terminal.SeriesId!.Value))!;
        _terminalBuilding = await _locationService.FindByIdAsync(_terminal.LocationId!.Value);
        // Walks up a single level: a terminal at location X whose ParentId is B ends with
        // _terminalBuilding = B; a location with no parent is kept as is.
        if (_terminalBuilding!.ParentId is not null)
        {
            var building = await _locationService.FindByIdAsync(_terminalBuilding.ParentId!.Value);
            if (building is null)
                throw new Exception("Edificio não encontrado");
            _terminalBuilding = building;
        }
    }


    /// <summary>
    /// Both refreshes run concurrently; RefreshAvailableLines reads SelectedOriginLocation as it
    /// stands when called, which during initialization is still null.
    /// </summary>
    protected async Task RefreshData()
    {
        await Task.WhenAll([
            RefreshLocations(),
            RefreshAvailableLines()
        ]);
    }
    protected async Task RefreshUsers()
    {
        // The fetch happens before the dispatcher call; the TaskCompletionSource carries any
        // exception from inside Dispatcher.Invoke back to the awaiting caller, since this method
        // has no catch of its own.
        var users = await _userService.GetAllAsync();
        var tcs = new TaskCompletionSource<bool>();
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            try
            {
                Guid? selectedUserId = null;
                if (SelectedUser is not null)
                {
                    selectedUserId = SelectedUser.Id;
                }
                Users.Clear();
                foreach (var user in users)
                {
                    Users.Add(user);
                }
                // The fetched users are new objects, so the old selection is matched by Id; if
                // that user no longer exists the selection stays null.
                SelectedUser = null;
                if (selectedUserId is not null)
                {
                    SelectedUser = Users.FirstOrDefault(p => p.Id == selectedUserId);
                }
                tcs.SetResult(true);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
        });
        await tcs.Task;
    }

    protected async Task RefreshLocations()
    {
        await Task.WhenAll([
            RefreshOriginLocations(),
            RefreshDestinationLocations()
        ]);
    }

    protected async Task RefreshOriginLocations()
    {
        List<Location> originLocations = [];
        // Masterdata mode lists every location with stock; any other mode lists only stock
        // locations whose parent is the terminal's building.
        if (_sessionManager.ApplicationMode == ApplicationMode.Masterdata)
        {
            originLocations = await _locationService.GetAllAsync(new LocationFilter
            {
                HasStock = true
            });
        }
        else
        {
            originLocations = await _locationService.GetAllAsync(new LocationFilter
            {
                HasStock = true,
                ParentId = _terminalBuilding!.Id!.Value
            });
        }
        var tcs = new TaskCompletionSource<bool>();
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            try
            {
                Guid? selectedOriginLocationId = null;
                if (SelectedOriginLocation is not null)
                {
                    selectedOriginLocationId = SelectedOriginLocation.Id;
                }
                // Set before Clear because clearing the bound list can already push a null
                // selection through the change handler.
                _restoringOriginLocation = true;
                OriginLocations.Clear();
                foreach (var location in originLocations!)
                {
                    OriginLocations.Add(location);
                }
                SelectedOriginLocation = null;
                if (selectedOriginLocationId is not null)
                {
                    SelectedOriginLocation = OriginLocations.FirstOrDefault(p => p.Id == selectedOriginLocationId);
                }
                _restoringOriginLocation = false;
                // The cascade runs only when the Id actually changed, e.g. the previous origin
                // disappeared and the selection is now null; if the same Id is found again, the
                // new instance is kept and SelectedLines survives.
                if (SelectedOriginLocation?.Id != selectedOriginLocationId)
                {
                    OnSelectedOriginLocationChanged(null, SelectedOriginLocation);
                }
                tcs.SetResult(true);
            }
            catch (Exception ex)
            {
                // Reset here too so a failed rebuild does not leave later origin changes ignored.
                _restoringOriginLocation = false;
                tcs.SetException(ex);
            }
        });
        await tcs.Task;
    }

    protected async Task RefreshDestinationLocations()
    {
        try
        {
            // Taken before the fetch so a later call supersedes this one.
            var version = ++_destinationRefreshVersion;
            DestinationLocations.Clear();
            if (SelectedOriginLocation is null)
                return;
            // The building of the origin is its parent, or the origin itself when it is top-level.
            var buildingId = SelectedOriginLocation.ParentId ?? SelectedOriginLocation.Id;

            var allLocations = await _locationService.GetAllAsync(new LocationFilter
            {
                HasStock = true
            });
            if (version != _destinationRefreshVersion)
                return;
            // Keeps top-level locations and locations in other buildings: with origin O under
            // building B, a location under B is dropped, one under C is kept, and B itself (no
            // parent) is kept.
            var destinationLocations = allLocations.Where(l => l.ParentId is null || l.ParentId != buildingId).ToList();
            var tcs = new TaskCompletionSource<bool>();
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Guid? selectedDestinationLocationId = null;
                    if (SelectedDestinationLocation is not null)
                    {
                        selectedDestinationLocationId = SelectedDestinationLocation.Id;
                    }
                    SelectedDestinationLocation = null;
                    DestinationLocations.Clear();
                    foreach (var location in destinationLocations!)
                    {
                        DestinationLocations.Add(location);
                    }
                    if (selectedDestinationLocationId is not null)
                    {
                        SelectedDestinationLocation = DestinationLocations.FirstOrDefault(
                            w => w.Id == selectedDestinationLocationId);
                    }
                    // Falls back to the first destination when there was no previous choice or it
                    // is no longer listed.
                    if (SelectedDestinationLocation is null)
                    {
                        SelectedDestinationLocation = DestinationLocations.FirstOrDefault();
                    }
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            await tcs.Task;
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(
                ex.Message,
                "Erro - InternalMovementViewModel.RefreshDestinationLocations",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    protected async Task RefreshAvailableLines()
    {
        try
        {
            var version = ++_refreshVersion;
            // With no origin there is nothing to match allocations against, so the list is just
            // emptied.
            if (SelectedOriginLocation is null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    AvailableLines.Clear();
                });
                return;
            }
            var originLocationId = SelectedOriginLocation.Id;
            // The nested path loads each allocation's destination handling unit, which
            // ProcessBarcode compares against scanned identifiers.
            var allDocumentLines = await _documentLineService.GetAllAsync([
                nameof(DocumentLine.Product),
                nameof(DocumentLine.UOM),
                nameof(DocumentLine.DocumentLineAllocations),
                $"{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}"
            ]);
            if (version != _refreshVersion)
                return;
            var movedDocumentLineIds = allDocumentLines.Where(l => l.OriginDocumentLineId.HasValue).Select(l => l.OriginDocumentLineId).ToHashSet();
            // A line qualifies when any of its allocations ends at the selected origin and it has
            // not been moved; a null allocation list counts as none.
            List<DocumentLine> documentLines = allDocumentLines
                .Where(l => (l.DocumentLineAllocations ?? []).Any(dla => dla.DestinationLocationId == originLocationId) && !movedDocumentLineIds.Contains(l.Id))
                .ToList();
            var tcs = new TaskCompletionSource<bool>();
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Guid? selectedAvailableLineId = null;
                    if (SelectedAvailableLine is not null)
                    {
                        selectedAvailableLineId = SelectedAvailableLine.Id;
                    }
                    AvailableLines.Clear();
                    foreach (var line in documentLines!)
                    {
                        AvailableLines.Add(line);
                    }
                    if (selectedAvailableLineId is not null)
                    {
                        SelectedAvailableLine = AvailableLines.FirstOrDefault(l => l.Id == selectedAvailableLineId);
                    }
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            await tcs.Task;
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(
                ex.Message,
                "Erro - InternalMovementViewModel.RefreshAvailableLines",
                MessageDialogButton.OK,
                MessageDialogIcon.Error);
        }
    }

    protected async Task RefreshSelectedLines()
    {
        var tcs = new TaskCompletionSource<bool>();
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            try
            {
                Guid? selectedSelectedLineId = null;
                if (SelectedSelectedLine is not null)
                {
                    selectedSelectedLineId = SelectedSelectedLine.Id;
                }
                // Copied before Clear because the old instances are only needed for their Ids.
                var oldLines = new ObservableCollection<DocumentLine>(SelectedLines);
                SelectedLines.Clear();
                // Keeps only previously selected lines that still exist in the refreshed
                // AvailableLines, using the fresh instances; a line moved elsewhere in the
                // meantime drops out of the selection.
                foreach (var line in AvailableLines)
                {
                    if (oldLines.Any(l => l.Id == line.Id))
                        SelectedLines.Add(line!);
                }
                // Removes the kept lines from AvailableLines so each line appears in only one of
                // the two lists.
                foreach (var line in SelectedLines)
                {
                    AvailableLines.Remove(line);
                }
                if (selectedSelectedLineId is not null)
                {
                    SelectedSelectedLine = SelectedLines.FirstOrDefault(l => l.Id == selectedSelectedLineId);
                }
                tcs.SetResult(true);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
        });
        await tcs.Task;
    }


    [RelayCommand]
    public async Task DoubleClick()
    {
        // Moves the highlighted available line into the selection; the Add comes first so
        // SelectedLines_CollectionChanged re-queries CanSave.
        if (SelectedAvailableLine is null)
            return;

        SelectedLines.Add(SelectedAvailableLine);
        AvailableLines.Remove(SelectedAvailableLine);
        await Task.CompletedTask;
    }

    [RelayCommand]
    public void Reprint()
    {
        // Needs InitializeAsync and RefreshTerminal to have completed, since the type and terminal
        // are dereferenced with null-forgiving operators.
        var reprintDocumentViewModel = new ReprintDocumentViewModel(
            _msDocumentType!,
            _terminal!.DocumentPrinter,
            _terminal!.DocumentReport,
            DestinationLocations.ToList(),
            SelectedDestinationLocation
        );
        var dialog = ServiceLocator
            .GetRequiredService<Func<ReprintDocumentViewModel, IReprintDocumentDialog>>()(reprintDocumentViewModel);
        dialog.ShowDialog();
    }

    /// <summary>
    /// Checks run in order and only the first failure is shown; the date and time check exists only
    /// here, not in CanSave.
    /// </summary>
    protected bool Validate()
    {
        if (SelectedOriginLocation is null)
        {
            _messageDialogService.Show("Pavilhao origem vazio ou inválido", "Erro validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        if (SelectedDestinationLocation is null)
        {
            _messageDialogService.Show("Armazem destino vazio ou inválido", "Erro validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        if (SelectedLines.Count == 0)
        {
            _messageDialogService.Show("Sem Items selecionados", "Erro validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        if (SelectedDate is null || SelectedTime is null)
        {
            _messageDialogService.Show("Data ou hora vazia ou inválida", "Erro validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return false;
        }
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanSave))]
    public async Task Save()
    {
        if (!Validate())
            return;

        // The document is created directly in the "finished" status; DispatchDate joins the date
        // part of SelectedDate with SelectedTime, so a date at midnight plus 14:30 gives that day
        // at 14:30.
        var document = new Document
        {
            SeriesId = _terminalSeries!.Id,
            DocumentTypeId = _msDocumentType!.Id,
            DocumentStatusId = _closedDocumentStatus!.Id,
            Date = DateTime.Now,
            DispatchDate = SelectedDate!.Value.Date + SelectedTime!.Value,
            DestinationLocationId = SelectedDestinationLocation!.Id,
            OriginLocationId = SelectedOriginLocation!.Id,
            DocumentLines = [..
                SelectedLines.Select( (documentLine, index) => new DocumentLine {
                    LineNumber = index + 1,
                    OriginDocumentLineId = documentLine.Id,
                    ProductId = documentLine.ProductId,
                    UOMId = documentLine.UOMId,
                    Quantity = documentLine.Quantity,
                    DocumentLineAllocations = []
                })
            ]
        };
        // No catch here, so a failed save leaves SelectedLines untouched and the exception goes to
        // the command.
        document = await _documentService.SaveDocumentAsync(document);
        SelectedLines.Clear();
        _messageDialogService.Show("Documento criado", "Sucesso", MessageDialogButton.OK, MessageDialogIcon.Information);
    }



    /// <summary>
    /// Enables the save command; the date and time are left to Validate.
    /// </summary>
    public bool CanSave()
    {
        return SelectedOriginLocation is not null
             && SelectedDestinationLocation is not null
             && SelectedLines.Count > 0;
    }


    /// <summary>
    /// Clears the selection and starts both refreshes without awaiting; each catches its own
    /// errors, and their version counters settle quick successive changes.
    /// </summary>
    partial void OnSelectedOriginLocationChanged(Location? oldValue, Location? newValue)
    {
        if (_restoringOriginLocation)
            return;
        SelectedLines.Clear();
        RefreshAvailableLines();
        RefreshDestinationLocations();
    }


    public void ProcessBarcode(string lpnToMove)
    {
        // Matches the scanned identifier against the destination handling units of each available
        // line's allocations; only the first matching line moves, and no match does nothing.
        var line = AvailableLines.FirstOrDefault(l => (l.DocumentLineAllocations ?? []).Any(dla => dla.DestinationHandlingUnit?.HandlingUnitIdentifier == lpnToMove));

        if (line != null)
        {
            AvailableLines.Remove(line);
            SelectedLines.Add(line);
        }
    }

    /// <summary>
    /// Accumulates scanner text across calls until a carriage return arrives.
    /// </summary>
    private string _buffer = string.Empty;

    public void ProcessText(string text)
    {
        // A chunk ending in a carriage return flushes the buffer: "AB", "C", then "\r" passes
        // "ABC" to ProcessBarcode and empties the buffer.
        if (text.EndsWith('\r'))
        {
            var finalValue = _buffer;
            _buffer = string.Empty;
            ProcessBarcode(finalValue);
            return;
        }
        _buffer += text;
    }
}
