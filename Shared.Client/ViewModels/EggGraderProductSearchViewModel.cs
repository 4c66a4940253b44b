/*
 * Backs a picker that lists every egg grader product and returns the chosen one through
 * RequestClose. It loads the list when built, and again on every EntityChangedEvent of an
 * EggGraderProduct. Each load goes through RefreshItemsAsync, which fetches and then rebuilds
 * Items on the UI thread, keeping the selection by Id. Dispose unregisters the event handler, so
 * it has to be called when the picker closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.ViewModels;

public partial class EggGraderProductSearchViewModel : ObservableObject, IDisposable
{
    private readonly IEggGraderProductService _eggGraderProductService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IDisposable _eggGraderProductChangedHandler;
    private readonly string[] _includes;

    public event Action<bool, EggGraderProduct?>? RequestClose;
    public ObservableCollection<EggGraderProduct> Items { get; } = new();

    [ObservableProperty]
    private EggGraderProduct? selectedItem;

    public EggGraderProductSearchViewModel(string[]? includes = null)
    {
        _eggGraderProductService = ServiceLocator.GetRequiredService<IEggGraderProductService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

        _includes = includes ?? [];

        // The lambda returns a Task, so this picks the Func<TEvent, Task> overload and the store
        // receives the refresh's task.
        _eggGraderProductChangedHandler = _entityEventStore.RegisterHandler<EntityChangedEvent<EggGraderProduct>>(_ => RefreshItemsAsync());

        // Not awaited, since a constructor cannot await. Failures are shown by RefreshItemsAsync
        // itself rather than thrown.
        _ = RefreshItemsAsync();
    }

    private async Task RefreshItemsAsync()
    {
        try
        {
            var items = await _eggGraderProductService.GetAllAsync(_includes);

            await _uiThreadHelper.RunOnUIThreadAsync(() =>
            {
                var selectedItemId = SelectedItem?.Id;
                Items.Clear();

                foreach (var item in items)
                {
                    Items.Add(item);
                }

                // Reselects by Id, not by reference. If the selected product is absent from the
                // reload, the selection becomes null.
                SelectedItem = selectedItemId is null
                    ? null
                    : Items.FirstOrDefault(i => i.Id == selectedItemId);
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - EggGraderProductSearchViewModel.RefreshItemsAsync");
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
        // Confirm with nothing selected does nothing, so a double-click with no selection leaves
        // the picker open.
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

    public void Dispose()
    {
        _eggGraderProductChangedHandler.Dispose();
    }
}
