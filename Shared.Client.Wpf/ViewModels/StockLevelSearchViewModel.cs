/*
 * Lists stock levels for an optional inventory filter and returns the chosen one through
 * RequestClose. The constructor starts the first load without awaiting it. Refresh reloads with
 * the same filter. Confirm, also reached by double-click, closes with the selection. Confirm does
 * nothing when no item is selected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels;

public partial class StockLevelSearchViewModel : ObservableObject
{
    private readonly IInventoryService _inventoryService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly IMessageDialogService _messageDialogService;
    private readonly InventoryFilter? _filter;

    public event Action<bool, StockLevel?>? RequestClose;
    public ObservableCollection<StockLevel> Items { get; } = new();

    [ObservableProperty]
    private StockLevel? selectedItem;

    public StockLevelSearchViewModel(InventoryFilter? filter = null)
    {
        _inventoryService = ServiceLocator.GetRequiredService<IInventoryService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

        _filter = filter;

        _ = RefreshItemsAsync();
    }

    private async Task RefreshItemsAsync()
    {
        try
        {
            var stockLevels = await _inventoryService.GetStockLevelsAsync(_filter);

            // The list is cleared and refilled on the UI thread, so each load replaces the items
            // completely. A failed load keeps the old items and shows the error.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                Items.Clear();

                foreach (var stockLevel in stockLevels)
                {
                    Items.Add(stockLevel);
                }
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - StockLevelSearchViewModel.RefreshItemsAsync");
        }
    }

    [RelayCommand]
    public void Cancel()
    {
        RequestClose?.Invoke(false, null);
    }

    [RelayCommand]
    public void Confirm()
    {
        if (SelectedItem is null)
        {
            return;
        }

        RequestClose?.Invoke(true, SelectedItem);
    }

    [RelayCommand]
    public async Task Refresh()
    {
        await RefreshItemsAsync();
    }

    [RelayCommand]
    public void GridDoubleClick()
    {
        Confirm();
    }
}
