/*
 * A product picker dialog's view model: it loads one page of products matching the search text and
 * an optional filter. It then adds each product's current stock, limited to one location when one
 * is given. The constructor blocks until the first page is loaded and reloads on every product
 * change event. Paging and search commands set CurrentPage or SearchQuery and then reload. Confirm
 * and Cancel report the result through RequestClose, and they do nothing if it is unassigned.
 */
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
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class ProductSearchVM : ObservableObject
    {
        /// <summary>
        /// Services come from the service locator as fields are initialised, so they exist before
        /// the constructor body registers the handler and loads data.
        /// </summary>
        private readonly IProductService _productService = ServiceLocator.GetRequiredService<IProductService>();
        private readonly IEntityEventStore _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        private readonly IInventoryService _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
        private readonly IMessageDialogService _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        private readonly ProductFilter? _filter;
        private readonly Location? _stockLocation;

        private readonly string[] _includes = [];
        public ObservableCollection<ProductModel> Items { get; } = [];

        /// <summary>
        /// Takes whether the choice was confirmed and the chosen product entity, or null on cancel.
        /// </summary>
        public Action<bool, Product?>? RequestClose;

        [ObservableProperty] public partial int CurrentPage { get; set; } = 1;
        [ObservableProperty] public partial int TotalPages { get; set; } = 1;
        [ObservableProperty] public partial int PageSize { get; set; } = 1000;
        [ObservableProperty] public partial string SearchQuery { get; set; } = string.Empty;
        [ObservableProperty] public partial ProductModel? SelectedItem { get; set; }

        public ProductSearchVM(ProductFilter? filter = null, string[]? includes = null, Location? stockLocation = null)
        {
            _filter = filter;
            _includes = includes ?? [];
            _stockLocation = stockLocation;
            // Any product change event triggers a reload, queued on the WPF dispatcher so that
            // Items is changed on the UI thread.
            _entityEventStore.RegisterHandler<EntityChangedEvent<Product>>(_ =>
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(() => LoadDataAsync());
            });
            // Blocks construction until the first load finishes, so Items is already filled when
            // the constructor returns.
            Task.Run(async () => await LoadDataAsync()).Wait();
        }

        async Task LoadDataAsync()
        {
            try
            {
                // ProductType is always included, and Union drops duplicates: passing
                // ["ProductType", "Brand"] gives ["ProductType", "Brand"].
                var includesToUse = new[] { "ProductType" }.Union(_includes).ToArray();
                var paginatedResults = await _productService.GetPaginatedAsync(CurrentPage, PageSize, SearchQuery, _filter, includesToUse);

                // Assumes every returned product has an Id.
                var productIds = paginatedResults.Items.Select(p => p.Id!.Value).ToList();
                var currentStockDict = await _inventoryService.GetCurrentStockForProductsAsync(
                    productIds,
                    new InventoryFilter { LocationId = _stockLocation?.Id });

                // Items is cleared only after both queries succeed, so a failed load leaves the
                // previous page on screen.
                Items.Clear();
                // CurrentPage takes the page number the service reports, so the page it returns
                // for a requested -1 or out-of-range number becomes the shown page.
                CurrentPage = paginatedResults.CurrentPage;
                TotalPages = paginatedResults.TotalPages;

                foreach (var product in paginatedResults.Items)
                {
                    var productModel = new ProductModel(product);
                    // A product with no stock entry keeps the default CurrentStock of
                    // ProductModel.
                    if (currentStockDict.TryGetValue(productModel.Id!.Value, out var stock))
                    {
                        productModel.CurrentStock = stock;
                    }
                    Items.Add(productModel);
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user as a message, and the list is not changed.
                _messageDialogService.Show(ex.Message, "Erro - ProductSearchVM.LoadDataAsync");
            }
        }

        [RelayCommand]
        public async Task Cancel()
        {
            RequestClose?.Invoke(false, null);
            await Task.CompletedTask;
        }

        [RelayCommand]
        public async Task Confirm()
        {
            if (SelectedItem == null)
            {
                return;
            }
            RequestClose?.Invoke(true, SelectedItem.GetEntity());
            await Task.CompletedTask;
        }

        [RelayCommand]
        public async Task GoFirst()
        {
            CurrentPage = 1;
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task GoLast()
        {
            // Requests page -1, leaving the service to decide which page that returns.
            CurrentPage = -1;
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task GoPrevious()
        {
            // No lower bound is checked here, so this can request page 0.
            CurrentPage--;
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task GoNext()
        {
            CurrentPage++;
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task GoPage(object page)
        {
            // The command parameter must be a boxed int, or the cast throws.
            CurrentPage = (int)page;
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task Refresh()
        {
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task GridDoubleClick(ProductModel selectedProduct)
        {
            // Ignores the clicked row and confirms the current SelectedItem.
            await Confirm();
        }

        [RelayCommand]
        public async Task Search()
        {
            await LoadDataAsync();
        }

        [RelayCommand]
        public async Task ClearSearch()
        {
            SearchQuery = string.Empty;
            await LoadDataAsync();
        }
    }
}
