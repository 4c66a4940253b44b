/*
 * Shows a paged, searchable product list in a terminal dialog and returns the product the user
 * confirms. RefreshDataAsync is the single load path: it builds a filter from the constructor's
 * filter and the stock toggle, fetches one page of products and their current stock, and then
 * rebuilds Items on the UI thread. Paging, search, the stock toggle and product-change events all
 * set state and then call it. Confirm fetches the chosen product again by id, stores it in Result
 * and closes the dialog with DialogResult true.
 */
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using Shared.Wpf.Components;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Shared.Client.Wpf.TerminalDialogs
{
    [ObservableObject]
    public partial class ProductSearchDialog : TerminalDialog
    {
        /// <summary>
        /// The services are resolved once in the constructor through the service locator rather
        /// than injected.
        /// </summary>
        private readonly IProductService _productService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly IInventoryService _inventoryService;
        private readonly IUIThreadHelper _uiThreadHelper;
        private readonly IMessageDialogService _messageDialogService;
        /// <summary>
        /// Read by the caller after the dialog closes; it stays null unless Confirm found the
        /// product.
        /// </summary>
        public Product Result;

        private Common.Filters.ProductFilter _productFilter;
        private string[] _includes;

        /// <summary>
        /// True only when the filter has exactly one product type id and that id is the graded egg
        /// type; a null filter or null id list gives false.
        /// </summary>
        public bool ShowEggProductionSystemColumn => _productFilter?.ProductTypeIds != null
            ? _productFilter?.ProductTypeIds.Count == 1 && _productFilter?.ProductTypeIds.First() == Common.Entities.ProductType.GradedEggId
            : false;

        public ObservableCollection<ProductModel> Items { get; } = [];

        [ObservableProperty]
        private int currentPage = 1;

        [ObservableProperty]
        private int totalPages = 1;

        [ObservableProperty]
        private int pageSize = 1000;

        [ObservableProperty]
        private string searchQuery = string.Empty;

        [ObservableProperty]
        private ProductModel selectedItem;

        [ObservableProperty]
        private bool showHasStockFilter;

        [ObservableProperty]
        private bool hasStock;

        public ProductSearchDialog(Common.Filters.ProductFilter productFilter = null, string[] includes = null, bool showHasStock = false)
        {
            // Set before InitializeComponent so the XAML bindings resolve against this dialog's
            // properties and commands.
            DataContext = this;

            _productService = ServiceLocator.GetRequiredService<IProductService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

            _productFilter = productFilter;
            _includes = includes;
            ShowHasStockFilter = showHasStock;
            HasStock = showHasStock;

            InitializeComponent();

            // Any Product change event reloads the current page; the registration is disposed when
            // the window closes so it stops reloading a closed dialog.
            var productChangedHandler = _entityEventStore.RegisterHandler<EntityChangedEvent<Product>>(evt => RefreshDataAsync());
            Closed += (_, _) => productChangedHandler.Dispose();

            // Starts the first load without awaiting; errors are caught and shown inside
            // RefreshDataAsync.
            RefreshDataAsync();
        }

        private async Task RefreshDataAsync()
        {
            try
            {
                // HasStock is set on the result of GetClone, so the stored filter itself is never
                // assigned it.
                var filter = _productFilter?.GetClone() ?? new Common.Filters.ProductFilter();
                // Unchecked means null, so no stock filtering, not "out of stock only".
                filter.HasStock = HasStock ? true : null;
                // Union drops duplicates and keeps order: caller includes ["Category", "UOM"] give
                // ["UOM", "EggProductionSystem", "Category"].
                var includes = new[] { "UOM", "EggProductionSystem" }.Union(_includes ?? []).ToArray();
                var paginatedResults = await _productService.GetPaginatedAsync(CurrentPage, PageSize, SearchQuery, filter, includes);
                var productIds = paginatedResults.Items.Select(p => p.Id.Value).ToList();
                var inventoryFilter = new InventoryFilter();
                var productStocks = await _inventoryService.GetCurrentStockForProductsAsync(productIds, inventoryFilter);
                // Items is bound to the grid, so it is cleared and refilled on the UI thread after
                // both awaits finish.
                _uiThreadHelper.RunOnUIThread(() =>
                {
                    Items.Clear();
                    // The page values come from the service's reply, replacing whatever the paging
                    // commands requested, including the -1 sent by GoLast.
                    CurrentPage = paginatedResults.CurrentPage;
                    TotalPages = paginatedResults.TotalPages;

                    foreach (var item in paginatedResults.Items)
                    {
                        var model = new ProductModel(item);

                        // A product with no entry in the stock dictionary keeps ProductModel's
                        // default CurrentStock.
                        if (productStocks.TryGetValue(model.Id.Value, out var stock))
                        {
                            model.CurrentStock = stock;
                        }

                        Items.Add(model);
                    }
                });
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message, "Erro - ProductSearchDialog.RefreshDataAsync");
            }
        }

        [RelayCommand]
        public void Cancel()
        {
            Close();
        }

        [RelayCommand]
        private async Task Confirm()
        {
            // Does nothing and keeps the dialog open when no row is selected or the row has no id.
            if (SelectedItem is null || !SelectedItem.Id.HasValue) return;

            // Reloads with only the caller's includes, not the extra grid includes.
            var result = await _productService.FindByIdAsync(SelectedItem.Id.Value, _includes);
            if (result is null) return;

            // DialogResult is set before Close so the caller sees true.
            DialogResult = true;
            Result = result;
            Close();
        }

        [RelayCommand]
        public async Task GoFirst()
        {
            CurrentPage = 1;
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task GoLast()
        {
            CurrentPage = -1;
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task GoPrevious()
        {
            CurrentPage -= 1;
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task GoNext()
        {
            CurrentPage += 1;
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task GoPage(object page)
        {
            // The command parameter must be a boxed int; any other type throws
            // InvalidCastException here.
            CurrentPage = (int)page;
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task Refresh()
        {
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task GridDoubleClick()
        {
            await Confirm();
        }

        [RelayCommand]
        public async Task Search()
        {
            await RefreshDataAsync();
        }

        [RelayCommand]
        public async Task ClearSearch()
        {
            SearchQuery = string.Empty;
            await RefreshDataAsync();
        }

        /// <summary>
        /// Generated hook that CommunityToolkit calls when HasStock changes, so toggling the stock
        /// filter reloads the list.
        /// </summary>
        partial void OnHasStockChanged(bool oldValue, bool newValue)
        {
            RefreshDataAsync();
        }
    }
}
