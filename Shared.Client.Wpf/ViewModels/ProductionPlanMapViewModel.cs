/*
 * Builds a production plan from unsent customer orders for the selected egg production system and
 * date, and shows it in the UI grouped by delivery date. Order lines are grouped by delivery date,
 * product and unit of measure, and current stock is subtracted to get the quantity still to
 * produce. The constructor resolves services, subscribes to document change events, and starts
 * loading the system list and then the plan rows. Changes to the selected system or date, and
 * matching document events, each start a refresh. A version counter discards a refresh that a
 * newer one has overtaken.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Shared.Client.Wpf.ViewModels;

public partial class ProductionPlanMapViewModel : ObservableObject
{
    /// <summary>
    /// One line of a plan row's breakdown, holding the summed quantity for one customer. CustomerId
    /// is null for orders without a customer, and those orders are named "(Unknown customer)".
    /// </summary>
    public sealed class CustomerQuantity
    {
        public required string CustomerName { get; init; }
        public Guid? CustomerId { get; init; }
        public required decimal Quantity { get; init; }
    }

    public partial class ProductionPlanItem : ObservableObject
    {
        /// <summary>
        /// One plan row per delivery date, product and UOM. QuantityInStock is the stock still left
        /// when this row was reached, after earlier rows used some of it. QuantityToProduce is the
        /// part of the order that stock could not cover.
        /// </summary>
        public required DateTime PromisedDeliveryDate { get; init; }
        public required Product Product { get; init; }
        public string ProductName => Product.Name;
        public required UOM Uom { get; init; }
        public required decimal OrderedQuantity { get; init; }
        public required decimal QuantityInStock { get; init; }
        public required decimal QuantityToProduce { get; init; }
        [ObservableProperty]
        private bool isExpanded;

        public IReadOnlyList<CustomerQuantity> CustomerBreakdown { get; init; } =
            Array.Empty<CustomerQuantity>();
    }

    /// <summary>
    /// Close raises this with false and a null document, so the owner can close the view.
    /// </summary>
    public event Action<bool, Document?>? RequestClose;
    private readonly IDocumentService _documentService;
    private readonly IEggProductionSystemService _eggProductionSystemService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly IInventoryService _inventoryService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;
    /// <summary>
    /// Each refresh increments this when it starts, so only the newest refresh publishes its rows.
    /// </summary>
    private int _refreshVersion;
    [ObservableProperty]
    public System.Collections.ObjectModel.ObservableCollection<EggProductionSystem> eggProductionSystems = [];
    [ObservableProperty]
    public EggProductionSystem? selectedEggProductionSystem;
    [ObservableProperty]
    public System.DateTime selectedDate = System.DateTime.Today;
    [ObservableProperty]
    public bool? selectAllState = null;
    public System.Collections.ObjectModel.ObservableCollection<ProductionPlanItem> Items { get; } = [];

    public ProductionPlanMapViewModel(EggProductionSystem? defaultEggProductionSystem = null)
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _eggProductionSystemService = ServiceLocator.GetRequiredService<IEggProductionSystemService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
        // Only documents of type DocumentType.ECId trigger a refresh. The call is not awaited, and
        // RefreshDocumentsAsync catches and shows its own errors.
        _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(evt =>
        {
            if (evt.Entity.DocumentTypeId == DocumentType.ECId)
            {
                RefreshDocumentsAsync();
            }
        });
        // A non-null value fires OnSelectedEggProductionSystemChanged, which starts a refresh
        // before LoadDataAsync runs. Reselecting in RefreshEggProductionSystems can start another,
        // and the version counter keeps only the last one.
        SelectedEggProductionSystem = defaultEggProductionSystem;
        // Fire-and-forget: the constructor returns before any data is loaded.
        LoadDataAsync();
    }

    async Task LoadDataAsync()
    {
        try
        {
            await RefreshDataAsync();
            await RefreshDocumentsAsync();
        }
        catch (Exception ex)
        {
            // This catch handles failures in loading the system list. Row refresh failures are
            // caught inside RefreshDocumentsAsync.
            _messageDialogService.Show(ex.Message, "Erro - ProductionPlanMapViewModel.LoadDataAsync");
        }
    }

    async Task RefreshDataAsync()
    {
        await Task.WhenAll(RefreshEggProductionSystems());
    }

    async Task RefreshEggProductionSystems()
    {
        var systems = await _eggProductionSystemService.GetAllAsync();
        // The Id is captured before clearing because the freshly loaded systems are new instances
        // and must be matched by Id.
        var selectedEggProductionSystemId = SelectedEggProductionSystem?.Id;
        EggProductionSystems.Clear();
        foreach (var system in systems)
        {
            EggProductionSystems.Add(system);
        }
        // The previous selection is kept if its Id still exists. Otherwise the first system is
        // selected. An empty list leaves the selection null.
        SelectedEggProductionSystem = selectedEggProductionSystemId.HasValue
            ? EggProductionSystems.FirstOrDefault(eps => eps.Id == selectedEggProductionSystemId.Value)
            : null;
        if (SelectedEggProductionSystem == null)
        {
            SelectedEggProductionSystem = EggProductionSystems.FirstOrDefault();
        }
    }

    async Task<List<ProductionPlanItem>> GetItems()
    {
        // Fetch unsent customer orders for the selected date and system
        var docs = await DocumentUtil.GetUnsentCustomerOrders(_documentService, SelectedDate, SelectedEggProductionSystem);

        // Flatten lines with their parent doc info, then group
        var lineInfos = docs.SelectMany(d => (d.DocumentLines ?? []).Select(dl => new { Doc = d, Line = dl }));

        // Groups by the date part of PromisedDeliveryDate, product Id and UOM Id (a null UOM forms
        // its own group). The date-first ordering decides which rows use up stock first.
        var grouped = lineInfos
            .GroupBy(x => new
            {
                Date = x.Doc.PromisedDeliveryDate!.Value.Date,
                ProductId = x.Line.Product.Id,
                UomId = x.Line.UOM?.Id
            })
            .Select(g => new
            {
                Date = g.Key.Date,
                Product = g.First().Line.Product,
                Uom = g.First().Line.UOM,
                TotalQuantity = g.Sum(x => x.Line.Quantity)
            })
            .OrderBy(g => g.Date)
            .ThenBy(g => g.Product.Name)
            .ThenBy(g => g.Uom?.Name ?? string.Empty)
            .ToList();

        // Get unique package product ids
        var productIds = docs
            .SelectMany(d => d.DocumentLines ?? [])
            .Where(dl => dl.Product != null &&
                     dl.Product.ProductType?.Code == "packagedegg" &&
                     dl.Product.EggProductionSystemId.HasValue &&
                     dl.Product.EggProductionSystemId == SelectedEggProductionSystem?.Id
                )
            .GroupBy(dl => new { ProductId = dl.Product.Id, UomId = dl.UOM?.Id })
            .Select(g => new
            {
                Product = g.First().Product,
                Uom = g.First().UOM,
                TotalQuantity = g.Sum(dl => dl.Quantity)
            })
            .ToList()
            .Select(p => p.Product.Id!.Value)
            .Distinct()
            .ToList();

        // Get stock for each
        var stocks = await _inventoryService.GetCurrentStockForProductsAsync(productIds);

        var items = new List<ProductionPlanItem>();

        foreach (var g in grouped)
        {
            // Compute quantities
            decimal orderedQuantity = g.TotalQuantity;
            // Stock is looked up only for packaged-egg products of the selected system. Every
            // other product counts as 0 in stock, so its whole order is to be produced.
            decimal quantityInStock = stocks.TryGetValue(g.Product.Id!.Value, out var stock) ? stock : 0;

            // Example with 100 in stock: a D1 row ordering 60 takes 60 from stock and produces 0,
            // leaving 40. A later D2 row ordering 70 then takes 40 and produces 30.
            decimal quantityFromStock = Math.Min(quantityInStock, orderedQuantity);
            decimal quantityToProduce = orderedQuantity - quantityFromStock;

            // Writes the remainder back into the stock dictionary, keyed by product only. Rows for
            // the same product in another UOM or on a later date share this one balance.
            stocks[g.Product.Id!.Value] = quantityInStock - quantityFromStock;

            // Re-scans every line for the same date, product and UOM key, then sums quantities per
            // customer Id and name.
            var customerBreakdown = lineInfos
                .Where(x =>
                    x.Doc.PromisedDeliveryDate!.Value.Date == g.Date &&
                    x.Line.Product.Id == g.Product.Id &&
                    x.Line.UOM?.Id == g.Uom?.Id)
                .GroupBy(x => new { CustomerId = x.Doc.Customer?.Id, CustomerName = x.Doc.Customer?.Name ?? "(Unknown customer)" })
                .Select(cg => new CustomerQuantity
                {
                    CustomerId = cg.Key.CustomerId,
                    CustomerName = cg.Key.CustomerName,
                    Quantity = cg.Sum(xx => xx.Line.Quantity)
                })
                .OrderBy(c => c.CustomerName)
                .ToList();

            var item = new ProductionPlanItem
            {
                PromisedDeliveryDate = g.Date,
                Product = g.Product,
                Uom = g.Uom!,
                OrderedQuantity = orderedQuantity,
                QuantityInStock = quantityInStock,
                QuantityToProduce = quantityToProduce,
                CustomerBreakdown = customerBreakdown
            };

            items.Add(item);
        }

        return items;
    }

    async Task RefreshDocumentsAsync()
    {
        try
        {
            // Example: two quick date changes take versions 1 and 2. When version 1 finishes,
            // _refreshVersion is already 2, so its stale rows are dropped.
            var version = ++_refreshVersion;
            var items = await GetItems();
            if (version != _refreshVersion) return;

            // Items is bound to the view, so it is replaced on the UI thread even when the refresh
            // began from an event handler.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                Items.Clear();
                foreach (var item in items)
                {
                    Items.Add(item);
                }
                var view = CollectionViewSource.GetDefaultView(Items);
                // DeferRefresh rebuilds the view once, when it is disposed, instead of after every
                // change. The descriptions are cleared first because this block runs on every
                // refresh and would otherwise add duplicates.
                using (view.DeferRefresh())
                {
                    view.GroupDescriptions.Clear();
                    view.SortDescriptions.Clear();
                    view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ProductionPlanItem.PromisedDeliveryDate)));
                    view.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(ProductionPlanItem.PromisedDeliveryDate), System.ComponentModel.ListSortDirection.Ascending));
                    view.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(ProductionPlanItem.ProductName), System.ComponentModel.ListSortDirection.Ascending));
                }
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - ProductionPlanMapViewModel.RefreshDocumentsAsync");
        }
    }

    [RelayCommand]
    protected void ShowStockDetails(ProductionPlanItem item)
    {
        // Opens a modal stock detail dialog for the row's product. The call blocks until the
        // dialog is closed.
        var vm = new ProductionPlanMapDetailViewModel(item.Product);
        var dlg = new ProductionPlanMapDetailDialog(vm);
        dlg.ShowDialog();
    }

    [RelayCommand]
    public void Close()
    {
        RequestClose?.Invoke(false, null);
    }

    partial void OnSelectedEggProductionSystemChanged(EggProductionSystem? value)
    {
        // Not awaited, so a newer change can start while this refresh is still running.
        RefreshDocumentsAsync();
    }

    partial void OnSelectedDateChanged(System.DateTime oldValue, System.DateTime newValue)
    {
        // Uses the same versioned refresh as a system change.
        RefreshDocumentsAsync();
    }

    partial void OnSelectAllStateChanged(bool? oldValue, bool? newValue)
    {
    }
}
