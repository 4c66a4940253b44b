/*
 * Loads one product's stock from the inventory service and sums it per packaging and lot into an
 * observable list a view can bind to. The constructor resolves its services, stores the product id
 * and starts loading without waiting, so Items is empty at first and fills once the query returns.
 * Any loading failure is shown in a message dialog. Close only raises RequestClose.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;

namespace Shared.Client.Wpf.ViewModels;

public partial class ProductionPlanMapDetailViewModel : ObservableObject
{
    /// <summary>
    /// One row of the list, holding the total quantity of all stock entries that share this
    /// product, packaging and lot.
    /// </summary>
    public class ProductionPlanDetailItem
    {
        public required Product Product { get; init; }
        public required ProductPackaging ProductPackaging { get; init; }
        public required Lot Lot { get; init; }
        public required decimal Quantity { get; init; }
    }
    
    public event Action? RequestClose;
    public ObservableCollection<ProductionPlanDetailItem> Items { get; } = [];
    
    private readonly IEntityEventStore _entityEventStore;
    private readonly IInventoryService _inventoryService;
    private readonly IMessageDialogService _messageDialogService;
    
    private readonly Guid _productId;
    
    public ProductionPlanMapDetailViewModel(Product product)
    {
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        
        _productId = product.Id.Value;
        
        // The returned task is discarded, but errors cannot escape because LoadDataAsync catches
        // them itself.
        _ = LoadDataAsync();
    }
    
    private async Task LoadDataAsync()
    {
        try
        {
            await RefreshDataAsync();
            await RefreshItemsAsync();
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - ProductionPlanMapDetailViewModel.LoadDataAsync");
        }
    }
    
    private async Task RefreshDataAsync()
    {
        await Task.WhenAll();
    }
    
    private async Task<List<ProductionPlanDetailItem>> GetItems()
    {
        var stockLevels = await _inventoryService.GetStockLevelsAsync(new InventoryFilter
        {
            ProductId = _productId
        });

        // Entries sharing Product, ProductPackaging and Lot merge into one row, so quantities of 5
        // and 3 in the same lot and packaging become one row of 8.
        return stockLevels
            .GroupBy(s => new { s.Product, s.ProductPackaging, s.Lot })
            .Select(g => new ProductionPlanDetailItem
            {
                Product = g.Key.Product,
                ProductPackaging = g.Key.ProductPackaging,
                Lot = g.Key.Lot,
                Quantity = g.Sum(x => x.Quantity)
            })
            .ToList();
    }
    
    private async Task RefreshItemsAsync()
    {
        var items = await GetItems();
        
        // Clearing first means a repeated refresh replaces the rows instead of appending
        // duplicates.
        Items.Clear();
        foreach (var item in items)
        {
            Items.Add(item);
        }
    }
    
    [RelayCommand]
    public void Close()
    {
        RequestClose?.Invoke();
    }
}
