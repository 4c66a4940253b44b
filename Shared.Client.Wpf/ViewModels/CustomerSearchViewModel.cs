/*
 * Drives a paged customer picker: each refresh clones the optional caller filter, applies the
 * pending-orders toggle, asks the customer service for one page and replaces Items with it. A
 * version counter makes sure only the most recently started request updates the list. Changes to
 * the search text or the toggle, paging commands and customer change events all lead into the same
 * refresh. Confirm and Cancel end the dialog through RequestClose, and Dispose removes the change
 * subscription.
 */
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels;

public partial class CustomerSearchViewModel : ObservableObject, IDisposable {

    private readonly ICustomerService _customerService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IDisposable _customerChangedHandler;
    /// <summary>
    /// Incremented at the start of every refresh so a response that returns after a newer request
    /// has started can be recognised and dropped.
    /// </summary>
    private int _refreshVersion;
    /// <summary>
    /// Kept unchanged and cloned on each refresh, so the per-refresh HasPendingOrders value never
    /// leaks back into the caller's object.
    /// </summary>
    private readonly CustomerFilter? _filter;


    public event Action<bool, Customer?>? RequestClose;
    public ObservableCollection<Customer> Items { get; } = new();


    [ObservableProperty]
    private Customer? selectedItem;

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

    private readonly string[] _includes = Array.Empty<string>();


    public CustomerSearchViewModel(CustomerFilter? filter = null, string[]? includes = null, bool showHasPendingOrdersFilter = false) {
        _customerService = ServiceLocator.GetRequiredService<ICustomerService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

        _filter = filter;
        _includes = includes ?? [];

        // When the flag is true, the assignment below changes HasPendingOrders from false, which
        // raises OnHasPendingOrdersChanged and starts a load before the one at the end of the
        // constructor. The version check keeps whichever of them started last.
        ShowHasPendingOrdersFilter = showHasPendingOrdersFilter;
        HasPendingOrders = ShowHasPendingOrdersFilter;

        // Change events are pushed onto the WPF dispatcher because Items is an
        // ObservableCollection bound to the UI. The returned handle is kept so Dispose can
        // unregister it.
        _customerChangedHandler = _entityEventStore.RegisterHandler<EntityChangedEvent<Customer>>(evt =>
            System.Windows.Application.Current.Dispatcher.BeginInvoke(() => { _ = LoadDataAsync(); })
        );

        _ = LoadDataAsync();
    }

    private async Task LoadDataAsync() {
        try {
            await RefreshItemsAsync();
        }
        catch (Exception ex) {
            _messageDialogService.Show(ex.Message, "Erro - CustomerSearchViewModel.LoadDataAsync");
        }
    }

    private async Task RefreshItemsAsync() {
        var version = ++_refreshVersion;
        // The toggle only narrows the query: false becomes null, which means no pending-orders
        // condition rather than customers without pending orders.
        var filter = _filter?.GetClone() ?? new CustomerFilter();
        filter.HasPendingOrders = HasPendingOrders ? true : null;

        // Union also removes duplicate include names, so ["A","A"] is sent as ["A"].
        var includes = Array.Empty<string>().Union(_includes).ToArray();

        var result = await _customerService.GetPaginatedAsync(CurrentPage, PageSize, SearchQuery, filter, includes);

        // A newer refresh started while this one was awaiting, so its result is stale and must not
        // overwrite the list.
        if (version != _refreshVersion) return;

        Items.Clear();

        // The service's page numbers replace the requested ones, which is how GoLast's -1 ends up
        // as a real page number. Setting CurrentPage here does not trigger another load.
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
        // Without a selection the dialog stays open and no event is raised.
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
    public async Task GridDoubleClick(Customer selectedCustomer) {
        await Confirm();
    }

    [RelayCommand]
    public async Task Search() {
        await RefreshItemsAsync();
    }

    async partial void OnSearchQueryChanged(string oldValue, string newValue) {
        if (newValue == oldValue) {
            return;
        }

        await LoadDataAsync();
    }

    partial void OnHasPendingOrdersChanged(bool oldValue, bool newValue) {
        _ = LoadDataAsync();
    }

    public void Dispose() {
        _customerChangedHandler.Dispose();
    }

}
