/*
 * Builds a list of raw-egg stock lots that can be filtered by egg production system, egg producer
 * and lay date, and can be used as a picker that returns one chosen row. The constructor resolves
 * its services, subscribes to document change events, applies the default filters and starts
 * loading in the background. Loading first caches lot and document types, then the production
 * systems, then the items. After that, every filter change and every document change event calls
 * RefreshItemsAsync, which rebuilds Items on the UI thread from GetItems. GetItems combines
 * inventory, supplier and document data to mark each lot as internal or external. Cancel and
 * Confirm report the outcome through RequestClose, and Dispose releases the event subscription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.ApiClients;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class ProductionStockMapViewModel : ObservableObject, IDisposable
    {
        #region Services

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
        /// Registration token returned by the entity event store, kept so that Dispose can release
        /// the document change subscription.
        /// </summary>
        private readonly IDisposable _documentChangedHandler;

        #endregion

        #region Properties

        #region Dependency Properties

        /// <summary>
        /// Changing this value refreshes the items through OnSelectedEggProductionSystemChanged. It
        /// also scopes the egg producer search dialog, and null means no system filter in GetItems.
        /// </summary>
        [ObservableProperty]
        protected EggProductionSystem selectedEggProductionSystem;

        [ObservableProperty]
        protected EggProducer selectedEggProducer;

        [ObservableProperty]
        protected DateTime? selectedLayDate;

        #endregion

        #region Grids

        #region EggProductionSystem

        [ObservableProperty]
        protected ObservableCollection<EggProductionSystem> eggProductionSystems = [];

        #endregion

        #endregion

        /// <summary>
        /// Confirm is enabled only while this is non-null, so a selection change re-queries
        /// CanConfirm.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
        public ProductionStockMapItem selectedItem;

        [ObservableProperty]
        private bool isSelection;

        #endregion

        #region ComboBoxSources

        /// <summary>
        /// Filled once in LoadDataAsync. GetItems looks entries up with First, so a missing code or
        /// id throws rather than yielding null.
        /// </summary>
        private List<DocumentType> _documentTypes = [];
        private List<LotType> _lotTypes = [];
        /// <summary>
        /// Stays false until both type caches are loaded, and RefreshItemsAsync does nothing while
        /// it is false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Incremented by each refresh, so only the most recently started refresh may write to
        /// Items.
        /// </summary>
        private int _refreshVersion;

        public ObservableCollection<ProductionStockMapItem> Items { get; } = [];

        #endregion

        #region Events / Actions

        /// <summary>
        /// Raised with (false, null) by Cancel and with (true, item) by Confirm.
        /// </summary>
        public event Action<bool, ProductionStockMapItem> RequestClose;

        #endregion

        #region Constructor

        public ProductionStockMapViewModel(
            bool isSelection,
            EggProductionSystem defaultEggProductionSystem = null,
            EggProducer defaultEggProducer = null)
        {
            _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
            _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
            _eggProductionSystemService = ServiceLocator.GetRequiredService<IEggProductionSystemService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
            _lotTypeService = ServiceLocator.GetRequiredService<ILotTypeService>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
            _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
            _supplierService = ServiceLocator.GetRequiredService<ISupplierService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
            _uomService = ServiceLocator.GetRequiredService<IUOMService>();

            // Any Document change can alter which receipt links a lot to a supplier or a location,
            // so the whole list is reloaded and the returned task is discarded.
            _documentChangedHandler = _entityEventStore.RegisterHandler<EntityChangedEvent<Document>>(evt =>
               {
                   _ = RefreshItemsAsync();
               });

            // These assignments raise the change callbacks, but RefreshItemsAsync returns at once
            // because _isInitialized is still false, so the first real load happens in
            // LoadDataAsync.
            IsSelection = isSelection;
            SelectedEggProductionSystem = defaultEggProductionSystem;
            SelectedEggProducer = defaultEggProducer;

#pragma warning disable CA2086 // Save fire and forget
            // Fire and forget: LoadDataAsync catches its own exceptions and shows them in a
            // dialog.
            _ = LoadDataAsync();
#pragma warning restore CA2086 // Save fire and forget
        }

        private async Task LoadDataAsync()
        {
            try
            {
                // The caches must be filled before the flag is set, because GetItems reads both of
                // them as soon as refreshes are allowed.
                _lotTypes = await _lotTypeService.GetAllAsync();
                _documentTypes = await _documentTypeService.GetAllAsync();
                _isInitialized = true;

                // RefreshDataAsync may change SelectedEggProductionSystem and so start a refresh
                // of its own. The explicit refresh that follows takes a newer version, and a stale
                // result is discarded.
                await RefreshDataAsync();
                await RefreshItemsAsync();
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message, "Erro - ProductionStockMapViewModel.LoadDataAsync");
            }
        }

        private async Task RefreshDataAsync()
        {
            // Only one loader is listed, and Task.WhenAll completes when all listed tasks have
            // finished.
            List<Task> tasks =
             [
                 RefreshEggProductionSystems()
             ];

            await Task.WhenAll(tasks);
        }

        #endregion

        #region Refresh Lists

        private async Task RefreshEggProductionSystems()
        {
            List<EggProductionSystem> eggProductionSystems = await _eggProductionSystemService.GetAllAsync();

            // The Id is captured before the collection is cleared, because the reloaded systems
            // are matched by Id rather than by reference.
            Guid? selectedEggProductionSystemId = SelectedEggProductionSystem?.Id;

            EggProductionSystems.Clear();
            foreach (EggProductionSystem eps in eggProductionSystems)
            {
                EggProductionSystems.Add(eps);
            }

            SelectedEggProductionSystem = selectedEggProductionSystemId.HasValue
                ? EggProductionSystems.FirstOrDefault(eps => eps.Id == selectedEggProductionSystemId.Value)
                : null;

            // If the selection was cleared, select the first item
            if (SelectedEggProductionSystem == null)
            {
                // Also applies when nothing was selected before or the old Id has disappeared. An
                // empty list leaves the value null, which removes the system filter.
                SelectedEggProductionSystem = EggProductionSystems.FirstOrDefault();
            }
        }

        #endregion

        #region RefreshItems

        private async Task<List<ProductionStockMapItem>> GetItems()
        {
            List<UOM> uoms = await _uomService.GetAllAsync();
            // Throws if no product type has the code "rawegg". Its Id restricts the inventory
            // query to that product type.
            ProductType productType = (await _productTypeService.GetAllAsync()).First(pt => pt.Code == "rawegg");

            InventoryFilter filter = new() { ProductTypeIds = [productType.Id.Value] };

            List<StockLevel> stockLevels = await _inventoryService.GetStockLevelsAsync(filter);

            // Stock levels without a lot are dropped here, because every later filter and grouping
            // reads Lot.
            IEnumerable<StockLevel> filteredStockLevels = stockLevels.Where(sl => sl.Lot != null);

            if (SelectedEggProductionSystem != null)
            {
                // The query stays deferred and is enumerated twice, once by the UOM loop and once
                // by the grouping. Each pass re-applies the filters to the same StockLevel
                // objects, so the UOM assigned in the first pass is visible in the second.
                filteredStockLevels = filteredStockLevels
                    .Where(sl => sl.Lot.EggProductionSystemId == SelectedEggProductionSystem?.Id);
            }

            if (SelectedEggProducer != null)
            {
                filteredStockLevels = filteredStockLevels.Where(sl => sl.Lot.EggProducerCode == SelectedEggProducer.Code);
            }

            if (SelectedLayDate.HasValue)
            {
                filteredStockLevels = filteredStockLevels
                    .Where(sl => sl.Lot != null && sl.Lot.LayDate == SelectedLayDate);
            }

            foreach (StockLevel filteredStockLevel in filteredStockLevels)
            {
                // Throws if the product's UOMId has no match. The assigned UOM supplies the Factor
                // used to convert quantities below.
                filteredStockLevel.Product.UOM = uoms.First(u => u.Id == filteredStockLevel.Product.UOMId);
            }

            // Group stock levels by product (should only be one per product so far)
            List<(Product Product, List<(Lot Lot, decimal TotalQuantity)> Lots)> lotQuantitiesByProduct = filteredStockLevels
                .Where(sl => sl.Lot != null && sl.Lot.LayDate != null)
                .GroupBy(sl => sl.Product.Id)
                .Select(productGroup =>
                {
                    // Every stock level in the group has the same Product.Id, so the first one
                    // supplies the product. Lots without a LayDate were excluded before grouping.
                    Product product = productGroup.First().Product;
                    // Quantities are rescaled into the product's unit and summed per lot, and lots
                    // are ordered by Id. For example, 12 in a unit with factor 30, when the
                    // product unit has factor 360, gives 12 * 30 / 360 = 1.
                    return (Product: product, Lots: productGroup
                        .GroupBy(sl => sl.Lot.Id)
                        .OrderBy(g => g.Key)
                        .Select(lotGroup => (
                            Lot: lotGroup.First().Lot,
                            TotalQuantity: lotGroup.Sum(sl => sl.Quantity * sl.UOMFactor / product.UOM.Factor)))
                        .ToList());
                })
                .ToList();

            SupplierFilter supplierFilter = new() { HasLayingHouses = true };
            List<Supplier> suppliers = await _supplierService.GetAllAsync(supplierFilter, ["SupplierLayingHouses"]);
            // Producer codes that belong to suppliers' laying houses. A lot whose EggProducerCode
            // is in this set is treated as external.
            HashSet<string> externalEggProducerCodes = suppliers
                .SelectMany(s => s.SupplierLayingHouses ?? [])
                .Select(slh => slh.EggProducerCode)
                .ToHashSet() ?? [];

            List<ProductionStockMapItem> items = [];

            foreach (var productLots in lotQuantitiesByProduct)
            {
                foreach (var lotQuantity in productLots.Lots)
                {
                    Lot lot = lotQuantity.Lot;
                    LotType lotType = _lotTypes.First(lt => lt.Id == lot.LotTypeId);

                    // The default is internal, and only a code match with a supplier laying house
                    // switches a lot to external.
                    EggProducerTypeCode eggSourceTypeCode = EggProducerTypeCode.Internal;
                    Supplier supplier = null;
                    Location location = null;

                    // External lots take their supplier from the first "RM" document that has an
                    // allocation for this lot's product and lot id. With no match the supplier
                    // stays null. The documents are fetched again for each external lot.
                    if (externalEggProducerCodes.Contains(lot.EggProducerCode))
                    {
                        eggSourceTypeCode = EggProducerTypeCode.External;

                        DocumentType receiptDocumentType = _documentTypes.First(dt => dt.Code == "RM");
                        string[] receiptDocumentIncludes = ["Supplier", "DocumentLines", "DocumentLines.DocumentLineAllocations"];
                        DocumentFilter receiptDocumentFilter = new() { DocumentTypeId = receiptDocumentType.Id };
                        List<Document> receiptDocuments = (await _documentService.GetAllAsync(receiptDocumentFilter, receiptDocumentIncludes))
                            .Where(d => (d.DocumentLines ?? []).SelectMany(dl => dl.DocumentLineAllocations ?? [])
                            .Any(dla => dla.ProductId == lot.ProductId && dla.LotId == lot.Id)).ToList();

                        if (receiptDocuments.Count > 0)
                        {
                            Document receiptDocument = receiptDocuments.First();
                            supplier = receiptDocument.Supplier;
                        }
                    }
                    else
                    {
                        // Internal lots take their origin location from the first "GR" document
                        // that has an allocation for this lot's product and lot id, or keep null
                        // when none matches.
                        eggSourceTypeCode = EggProducerTypeCode.Internal;

                        DocumentType goodsReceiptDocumentType = _documentTypes.First(dt => dt.Code == "GR");
                        string[] goodsReceiptDocumentIncludes = ["OriginLocation", "DocumentLines", "DocumentLines.DocumentLineAllocations"];
                        DocumentFilter goodsReceiptDocumentFilter = new() { DocumentTypeId = goodsReceiptDocumentType.Id };
                        List<Document> goodsReceiptDocuments = (await _documentService.GetAllAsync(goodsReceiptDocumentFilter, goodsReceiptDocumentIncludes))
                            .Where(d => (d.DocumentLines ?? []).SelectMany(dl => dl.DocumentLineAllocations ?? [])
                            .Any(dla => dla.ProductId == lot.ProductId && dla.LotId == lot.Id)).ToList();

                        if (goodsReceiptDocuments.Count > 0)
                        {
                            Document goodsReceiptDocument = goodsReceiptDocuments.First();
                            location = goodsReceiptDocument.OriginLocation;
                        }
                    }

                    ProductionStockMapItem item = new()
                    {
                        EggProducerTypeCode = eggSourceTypeCode,
                        Supplier = supplier,
                        Location = location,
                        Product = productLots.Product,
                        Lot = lot,
                        Quantity = lotQuantity.TotalQuantity,
                        LayDate = lot.LayDate,
                        UOM = productLots.Product.UOM
                    };

                    items.Add(item);
                    supplier = null;
                    location = null;
                }
            }

            // Rows are sorted by product name, then egg producer code, then lay date.
            return items.OrderBy(i => i.Product.Name).ThenBy(i => i.Lot.EggProducerCode).ThenBy(i => i.Lot.LayDate).ToList();
        }

        private async Task RefreshItemsAsync()
        {
            // Refreshes requested before the caches are loaded, such as constructor assignments or
            // early events, are ignored.
            if (!_isInitialized) { return; }

            try
            {
                // The version is claimed before any awaiting. For example, if a filter change
                // takes version 3 and a second change takes version 4 before the first query
                // finishes, the first refresh sees 3 != 4 and leaves Items untouched.
                int version = ++_refreshVersion;
                await _uiThreadHelper.RunOnUIThreadAsync(async () =>
                {
                    List<ProductionStockMapItem> items = await GetItems();
                    if (version != _refreshVersion) { return; }

                    Items.Clear();
                    foreach (ProductionStockMapItem item in items)
                    {
                        Items.Add(item);
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors thrown by the refresh and observed here are shown to the user rather than
                // rethrown.
                _messageDialogService.Show(ex.Message, "Erro - ProductionStockMapViewModel.RefreshItemsAsync");
            }
        }

        #endregion

        #region Open Dialog

        [RelayCommand]
        private void EggProducerClear()
        {
            // Setting the producer to null removes the producer filter and triggers a refresh
            // through the change callback.
            SelectedEggProducer = null;
        }

        [RelayCommand]
        private void EggProducerSearch()
        {
            // The search is scoped to the current system id, or null when none is selected. If the
            // dialog is cancelled or returns no result, the current producer is kept.
            EggProducerSearchDialog dialog = new(
                SelectedEggProductionSystem?.Id, null);

            if (dialog.ShowDialog() == false || dialog.Result == null)
            {
                return;
            }

            SelectedEggProducer = dialog.Result;
        }

        #endregion

        #region Relay Commands (MVVM Toolkit)

        [RelayCommand]
        public void Cancel()
        {
            RequestClose?.Invoke(false, null);
        }

        /// <summary>
        /// Confirm repeats the null check because the method can be called directly, bypassing
        /// CanExecute.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanConfirm))]
        public void Confirm()
        {
            if (SelectedItem == null)
            {
                return;
            }

            RequestClose?.Invoke(true, SelectedItem);
        }

        private bool CanConfirm()
        {
            if (SelectedItem == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region On Changed

        /// <summary>
        /// Each of the three filter callbacks starts a new refresh. An earlier refresh that is
        /// still running is made stale by the version counter.
        /// </summary>
        [SuppressMessage("Style", "IDE0060:Remove unused parameter")]
        partial void OnSelectedEggProductionSystemChanged(EggProductionSystem value)
        {
#pragma warning disable CA2086 // Save fire and forget
            _ = RefreshItemsAsync();
#pragma warning restore CA2086 // Save fire and forget
        }

        [SuppressMessage("Style", "IDE0060:Remove unused parameter")]
        partial void OnSelectedEggProducerChanged(EggProducer oldValue, EggProducer newValue)
        {
#pragma warning disable CA2086 // Save fire and forget
            _ = RefreshItemsAsync();
#pragma warning restore CA2086 // Save fire and forget
        }

        /// <summary>
        /// Only lots whose LayDate equals the selected value are kept. Clearing the date to null
        /// removes that filter.
        /// </summary>
        [SuppressMessage("Style", "IDE0060:Remove unused parameter")]
        partial void OnSelectedLayDateChanged(DateTime? oldValue, DateTime? newValue)
        {
#pragma warning disable CA2086 // Save fire and forget
            _ = RefreshItemsAsync();
#pragma warning restore CA2086 // Save fire and forget
        }

        #endregion

        public void Dispose()
        {
            // Releases the registration token obtained in the constructor.
            _documentChangedHandler.Dispose();
        }
    }
}
