/*
 * Shows raw-egg stock levels summed per product and location, in a view grouped by product name
 * and sorted by product name and then location name. The constructor resolves its services,
 * subscribes to document change events, applies the initial selections and starts a load it does
 * not await. That load fetches lot types, document types and egg production systems, then loads
 * the items. Each item refresh fetches units, product types and stock levels, attaches each
 * product's unit, sums the rows, then replaces Items on the UI thread. Selection changes and
 * document events each start another refresh, while Confirm and Cancel report back through
 * RequestClose.
 */
namespace Shared.Client.Wpf.ViewModels;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;

public partial class ProductStockOverviewViewModel : ObservableObject, IDisposable
{
    private readonly IDocumentService _documentService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly IEggProductionSystemService _eggProductionSystemService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly IInventoryService _inventoryService;
    private readonly ILotTypeService _lotTypeService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductTypeService _productTypeService;
    private readonly ISupplierService _supplierService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly IUOMService _uomService;
    /// <summary>
    /// Returned by the handler registration in the constructor and released in Dispose, which
    /// touches nothing else.
    /// </summary>
    private readonly IDisposable _documentChangedHandler;

    /// <summary>
    /// Filled by LoadDataAsync before the first item load; they keep their empty defaults if that
    /// load fails early.
    /// </summary>
    private List<DocumentType> _documentTypes = [];
    private List<LotType> _lotTypes = [];

    [ObservableProperty]
    protected ObservableCollection<EggProductionSystem> eggProductionSystems = [];

    [ObservableProperty]
    protected EggProductionSystem? selectedEggProductionSystem;

    [ObservableProperty]
    protected EggProducer? selectedEggProducer;

    [ObservableProperty]
    protected DateTime? selectedLayDate;

    /// <summary>
    /// ConfirmCommand's CanExecute reads this value, so each change re-queries whether Confirm is
    /// enabled.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    public AggregatedStockLevel? selectedItem;

    /// <summary>
    /// Raised with true and the selected item by Confirm, and with false and null by Cancel.
    /// </summary>
    public event Action<bool, AggregatedStockLevel?>? RequestClose;

    public ObservableCollection<AggregatedStockLevel> Items { get; } = [];

    /// <summary>
    /// Created from Items by GetDefaultView, so controls bound to Items share this view's grouping
    /// and sorting.
    /// </summary>
    public ICollectionView ItemsView { get; }

    [ObservableProperty]
    private bool isSelection;

    public ProductStockOverviewViewModel(
        bool isSelection,
        EggProductionSystem? defaultEggProductionSystem = null,
        EggProducer? defaultEggProducer = null)
    {
        _documentService =
            ServiceLocator.GetRequiredService<IDocumentService>();
        _documentTypeService =
            ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _eggProductionSystemService =
            ServiceLocator.GetRequiredService<IEggProductionSystemService>();
        _entityEventStore =
            ServiceLocator.GetRequiredService<IEntityEventStore>();
        _inventoryService =
            ServiceLocator.GetRequiredService<IInventoryService>();
        _lotTypeService =
            ServiceLocator.GetRequiredService<ILotTypeService>();
        _messageDialogService =
            ServiceLocator.GetRequiredService<IMessageDialogService>();
        _productTypeService =
            ServiceLocator.GetRequiredService<IProductTypeService>();
        _supplierService =
            ServiceLocator.GetRequiredService<ISupplierService>();
        _uiThreadHelper =
            ServiceLocator.GetRequiredService<IUIThreadHelper>();
        _uomService =
            ServiceLocator.GetRequiredService<IUOMService>();

        // The event itself is ignored, and any document change reloads the whole list. The
        // returned task is dropped, and RefreshItemsAsync shows its own errors.
        _documentChangedHandler = _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(
            (_) => RefreshItemsAsync());

        IsSelection = isSelection;
        // These go through the generated setters, so a non-null default that differs from the
        // current value runs the change hook and starts a refresh.
        SelectedEggProductionSystem = defaultEggProductionSystem;
        SelectedEggProducer = defaultEggProducer;

        ItemsView = CollectionViewSource.GetDefaultView(Items);
        ItemsView.GroupDescriptions.Clear();
        // Sorting on product name too keeps the groups in alphabetical order, and location name
        // then orders the rows inside each group.
        ItemsView.GroupDescriptions.Add(new PropertyGroupDescription("Product.Name"));
        ItemsView.SortDescriptions.Clear();
        ItemsView.SortDescriptions.Add(
            new SortDescription("Product.Name", ListSortDirection.Ascending));
        ItemsView.SortDescriptions.Add(
            new SortDescription("Location.Name", ListSortDirection.Ascending));

        // Not awaited, so the constructor returns before any data arrives. Failures are caught
        // inside LoadDataAsync and shown in a dialog.
        LoadDataAsync();
    }

    private async Task LoadDataAsync()
    {
        try
        {
            // The steps run in sequence, so the first exception skips every later step, including
            // the item load.
            _lotTypes = await _lotTypeService.GetAllAsync();
            _documentTypes = await _documentTypeService.GetAllAsync();

            await RefreshDataAsync();

            await RefreshItemsAsync();
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - ProductStockOverviewViewModel.LoadDataAsync");
        }
    }

    private async Task RefreshDataAsync()
    {
        // With a single task this waits exactly as awaiting that task directly would.
        await Task.WhenAll(RefreshEggProductionSystems());
    }

    private async Task RefreshEggProductionSystems()
    {
        var eggProductionSystems = await _eggProductionSystemService.GetAllAsync();

        // The reloaded systems are new instances, so the selection is matched again by Id. If Id 3
        // was selected and Id 3 is reloaded, it stays selected. If Id 3 is gone or nothing was
        // selected, the first system is chosen, and an empty list leaves null.
        var selectedEggProductionSystemId = SelectedEggProductionSystem?.Id;

        EggProductionSystems.Clear();

        foreach (var eggProductionSystem in eggProductionSystems)
        {
            EggProductionSystems.Add(eggProductionSystem);
        }

        SelectedEggProductionSystem = selectedEggProductionSystemId == null
            ? null
            : EggProductionSystems
                .FirstOrDefault(eps => eps.Id == selectedEggProductionSystemId.Value);

        if (SelectedEggProductionSystem == null)
        {
            SelectedEggProductionSystem = EggProductionSystems.FirstOrDefault();
        }
    }

    private async Task<List<AggregatedStockLevel>> GetItems()
    {
        var uoms = await _uomService.GetAllAsync();

        // First throws when no product type has this code, and RefreshItemsAsync catches that and
        // shows it.
        var rawEggProductType =
            (await _productTypeService.GetAllAsync())
            .First(pt => pt.Code == "rawegg");

        var stockLevels = await _inventoryService.GetStockLevelsAsync(
            new InventoryFilter
            {
                ProductTypeIds = [rawEggProductType.Id!.Value]
            });

        foreach (var stockLevel in stockLevels)
        {
            // This sets the unit on the returned product objects themselves, and First throws when
            // no unit matches UOMId.
            stockLevel.Product.UOM = uoms.First(u => u.Id == stockLevel.Product.UOMId);
        }

        // The anonymous key compares both ids by value. Two rows for product 5 at location 2 with
        // quantities 10 and 4 become one item with Quantity 14. Product, Location and UOM come
        // from the group's first row.
        return stockLevels
            .GroupBy(sl => new { ProductId = sl.Product.Id, LocationId = sl.Location.Id })
            .Select(g => new AggregatedStockLevel
            {
                Product = g.First().Product,
                Location = g.First().Location,
                UOM = g.First().Product.UOM,
                Quantity = g.Sum(x => x.Quantity),
                Available = g.Sum(x => x.Available)
            })
            .ToList();
    }

    private async Task RefreshItemsAsync()
    {
        try
        {
            var items = await GetItems();

            // Only the collection update runs on the UI thread, after the data has been fetched.
            // Refresh then applies the grouping and sorting to the new contents.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                Items.Clear();

                foreach (var item in items)
                {
                    Items.Add(item);
                }

                ItemsView.Refresh();
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - ProductStockOverviewViewModel.RefreshItemsAsync");
        }
    }

    /// <summary>
    /// Each hook discards the returned task, so refreshes started close together run independently
    /// and each replaces Items.
    /// </summary>
    partial void OnSelectedEggProductionSystemChanged(EggProductionSystem? value)
        => RefreshItemsAsync();

    partial void OnSelectedEggProducerChanged(Shared.Common.Models.EggProducer? oldValue, Shared.Common.Models.EggProducer? newValue)
        => RefreshItemsAsync();

    partial void OnSelectedLayDateChanged(DateTime? oldValue, DateTime? newValue)
        => RefreshItemsAsync();

    [RelayCommand]
    public void Cancel()
    {
        RequestClose?.Invoke(false, null);
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    public void Confirm()
    {
        // Repeats the CanConfirm check for callers that invoke Confirm directly rather than
        // through the command.
        if (SelectedItem == null)
            return;

        RequestClose?.Invoke(true, SelectedItem);
    }

    private bool CanConfirm()
    {
        if (SelectedItem == null)
            return false;

        return true;
    }

    public void Dispose()
    {
        _documentChangedHandler.Dispose();
    }
}

/// <summary>
/// One row per product and location pair, holding the summed Quantity and Available and the unit
/// taken from the product.
/// </summary>
public class AggregatedStockLevel
{
    public required Product Product { get; set; }
    public required Location Location { get; set; }
    public required UOM UOM { get; set; }
    public required decimal Quantity { get; set; }
    public required decimal Available { get; set; }
}
