using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels;

public partial class SupplierSearchViewModel : ObservableObject, IDisposable {

    private readonly ISupplierService _supplierService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IDisposable _supplierChangedHandler;
    /// <summary>
    /// Each refresh takes the next number. For example, loads 1 and 2 are started for "a" and then
    /// "ab". If load 1 replies last, its items are discarded.
    /// </summary>
    private int _refreshVersion;
    private readonly SupplierFilter? _filter;


    public event Action<bool, Supplier?>? RequestClose;
    public ObservableCollection<Supplier> Items { get; } = new();


    [ObservableProperty]
    private Supplier? selectedItem;

    [ObservableProperty]
    private int currentPage = 1;

    [ObservableProperty]
    private int totalPages = 1;

    [ObservableProperty]
    private int pageSize = 1000;

    [ObservableProperty]
    private string searchQuery = string.Empty;

    [ObservableProperty]
    private bool showHasPendingOrdersFilter;

    [ObservableProperty]
    private bool hasPendingOrders;


    public SupplierSearchViewModel(SupplierFilter? filter = null, bool showHasPendingOrdersFilter = false) {
        _supplierService = ServiceLocator.GetRequiredService<ISupplierService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

        _filter = filter;

        ShowHasPendingOrdersFilter = showHasPendingOrdersFilter;
        // The pending-orders condition starts on exactly when its checkbox is shown.
        HasPendingOrders = ShowHasPendingOrdersFilter;

        // Any supplier change reloads the current page. The reload is posted to the application
        // dispatcher, so it runs on the UI thread.
        _supplierChangedHandler = _entityEventStore.RegisterHandler<EntityChangedEvent<Supplier>>(evt =>
            System.Windows.Application.Current.Dispatcher.BeginInvoke(() => { _ = LoadDataAsync(); })
        );

        _ = LoadDataAsync();
    }

    /// <summary>
    /// Errors are shown here only for these loads. The paging and search commands call
    /// RefreshItemsAsync directly, so their errors are not caught in this class.
    /// </summary>
    private async Task LoadDataAsync() {
        try {
            await RefreshItemsAsync();
        }
        catch (Exception ex) {
            _messageDialogService.Show(ex.Message, "Erro - SupplierSearchViewModel.LoadDataAsync");
        }
    }

    private async Task RefreshItemsAsync() {
        var version = ++_refreshVersion;
        // Cloning keeps the caller's filter unchanged across loads.
        var filter = _filter?.GetClone() ?? new SupplierFilter();
        // An unticked box sends null, which leaves the pending-orders condition unset rather than
        // asking for suppliers without pending orders.
        filter.HasPendingOrders = HasPendingOrders ? true : null;

        var result = await _supplierService.GetPaginatedAsync(CurrentPage, PageSize, SearchQuery, filter);

        if (version != _refreshVersion) return;

        Items.Clear();

        // The page numbers come from the reply, so the value the command set, such as -1 from
        // GoLast, is replaced by the page the service reports.
        CurrentPage = result.CurrentPage;
        TotalPages = result.TotalPages;

        foreach (var item in result.Items) {
            Items.Add(item);
        }
    }

    [RelayCommand]
    public async Task Cancel() {
        RequestClose?.Invoke(false, null);

        await Task.CompletedTask;
    }

    [RelayCommand]
    public async Task Confirm() {
        if (SelectedItem is null) {
            return;
        }

        RequestClose?.Invoke(true, SelectedItem);

        await Task.CompletedTask;
    }

    [RelayCommand]
    public async Task GoFirst() {
        CurrentPage = 1;

        await RefreshItemsAsync();
    }

    [RelayCommand]
    public async Task GoLast() {
        // -1 is sent as the page number as it is. What comes back, and the page then shown, is
        // decided by the service.
        CurrentPage = -1;

        await RefreshItemsAsync();
    }

    [RelayCommand]
    public async Task GoPrevious() {
        CurrentPage--;

        await RefreshItemsAsync();
    }

    [RelayCommand]
    public async Task GoNext() {
        CurrentPage++;

        await RefreshItemsAsync();
    }

    [RelayCommand]
    public async Task GoPage(object page) {
        CurrentPage = (int)page;

        await RefreshItemsAsync();
    }

    [RelayCommand]
    public async Task Refresh() {
        await RefreshItemsAsync();
    }

    [RelayCommand]
    public async Task GridDoubleClick(Supplier selectedSupplier) {
        await Confirm();
    }

    [RelayCommand]
    public async Task Search() {
        await RefreshItemsAsync();
    }

    /// <summary>
    /// Every change to the text starts a load. The version check makes sure only the latest one
    /// fills the list.
    /// </summary>
    async partial void OnSearchQueryChanged(string? oldValue, string newValue) {
        if (newValue == oldValue) {
            return;
        }

        await LoadDataAsync();
    }

    partial void OnHasPendingOrdersChanged(bool oldValue, bool newValue) {
        _ = LoadDataAsync();
    }

    public void Dispose() {
        _supplierChangedHandler.Dispose();
    }

}
