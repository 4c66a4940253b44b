/*
 * Lets the user pick several locations from a list and hand them back to whoever opened the
 * picker. Its services come from the service locator. Matching locations are loaded into Items as
 * selectable wrappers, and the list reloads whenever a location change event arrives or the
 * Refresh or Search command runs. Each reload re-marks the items whose ids were selected before
 * it. Per-item listeners keep HasAnySelectedItems current, which in turn refreshes the Confirm
 * command's CanExecute, and RequestClose reports the outcome.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class LocationMultiselectVM : ObservableObject
    {
        private readonly ILocationService _locationService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly IUIThreadHelper _uiThreadHelper;
        private readonly IMessageDialogService _messageDialogService;
        /// <summary>
        /// Passed unchanged to GetPaginatedAsync on every load, together with the current
        /// SearchQuery.
        /// </summary>
        private readonly LocationFilter? _filter;
        private readonly string[]? _includes;

        /// <summary>
        /// First argument says whether the user confirmed; the list is null on cancel and holds at
        /// least one location on confirm.
        /// </summary>
        public event Action<bool, List<Location>?>? RequestClose;

        public ObservableCollection<SelectableItem<Location>> Items { get; } = new ObservableCollection<SelectableItem<Location>>();

        [ObservableProperty]
        private string searchQuery = string.Empty;

        // Computed property to enable/disable Confirm button
        public bool HasAnySelectedItems =>
            Items.Any(i => i.IsSelected);

        public LocationMultiselectVM(
            LocationFilter? filter = null,
            string[]? includes = null)
        {
            _locationService = ServiceLocator.GetRequiredService<ILocationService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

            _filter = filter;
            _includes = includes;

            // Both handlers must be attached before the first load, so that every item added gets
            // a selection listener and the Confirm state is recomputed.
            Items.CollectionChanged += Items_CollectionChanged;
            this.PropertyChanged += LocationMultiselectVM_PropertyChanged;

            // Register event handler for handling Location updates
            _entityEventStore.RegisterHandler<EntityChangedEvent<Location>>((evt) =>
            {
                // The returned task is discarded; LoadDataAsync catches its own exceptions and
                // shows them in a dialog.
                LoadDataAsync(); // fire & forget
            });

            // Fire-and-forget load (must not be async in constructor)
            LoadDataAsync();
        }

        /// <summary>
        /// Last link in the chain: item IsSelected change, then HasAnySelectedItems notification,
        /// then this handler re-queries CanConfirm.
        /// </summary>
        private void LocationMultiselectVM_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HasAnySelectedItems))
            {
                // Notify the RelayCommand to update CanExecute
                ConfirmCommand.NotifyCanExecuteChanged();
            }
        }
        #region items

        /// <summary>
        /// Detaches listeners from removed items and attaches them to added ones, so selection
        /// changes on any listed item reach HasAnySelectedItems.
        /// </summary>
        private void Items_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Remove old items listeners
            if (e.OldItems != null)
            {

                foreach (SelectableItem<Location> oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= OnSelectableItemPropertyChanged;
                }
            }

            // Add new items listeners
            if (e.NewItems != null)
            {
                foreach (SelectableItem<Location> newItem in e.NewItems)
                {
                    newItem.PropertyChanged += OnSelectableItemPropertyChanged;
                }
            }

            // Raised on every collection change, including Clear, so emptying the list disables
            // Confirm.
            OnPropertyChanged(nameof(HasAnySelectedItems));
        }

        private void OnSelectableItemPropertyChanged(object? sender,
                                                     System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            if (e.PropertyName == nameof(SelectableItem<Location>.IsSelected))
            {
                OnPropertyChanged(nameof(HasAnySelectedItems));
            }
        }

        /// <summary>
        /// Returns the wrapped Location objects, not the SelectableItem wrappers, in list order.
        /// </summary>
        private List<Location> GetSelectedItems()
        {
            return Items
                .Where(i => i.IsSelected)
                .Select(i => i.Item)
                .ToList();
        }

        #endregion

        #region data-load

        /// <summary>
        /// The selected ids are captured before Items is cleared, otherwise the selection would be
        /// lost on every reload.
        /// </summary>
        private async Task LoadDataAsync()
        {
            try
            {
                // always run on UI thread (safe for ObservableCollection)
                await _uiThreadHelper.RunOnUIThreadAsync(async () =>
                {
                    // Preserve currently selected items based on Id
                    var selectedIds = GetSelectedItems().Select(i => i.Id).ToList();

                    // load all entities that match the search query from service
                    List<Location> entities = (await _locationService.GetPaginatedAsync(
                            1,
                            int.MaxValue,
                            SearchQuery,
                            _filter,
                            _includes
                    )).Items;

                    // Example: with ids 3 and 7 selected and new results holding 3 and 9, only 3
                    // ends up selected after the rebuild.
                    Items.Clear();

                    foreach (var entity in entities)
                    {
                        var selectableItem = new SelectableItem<Location>(entity, selectedIds.Contains(entity.Id));

                        Items.Add(selectableItem);
                    }
                });
            }
            catch (Exception ex)
            {
                // If the service call fails before Clear, Items keeps its previous contents.
                _messageDialogService.Show(ex.Message, "Erro - LocationMultiselectVM.LoadDataAsync");
            }
        }
        #endregion

        #region commands

        [RelayCommand]
        public void Cancel()
        {
            RequestClose?.Invoke(false, null);
        }

        [RelayCommand(CanExecute = nameof(CanConfirm))]
        public void Confirm()
        {
            var selectedItems = GetSelectedItems();

            // Confirm returns without closing when nothing is selected, so RequestClose never
            // sends an empty list.
            if (selectedItems.Count == 0)
            {
                // Shouldn't happen due to CanConfirm, but keep defensive code
                return;
            }

            RequestClose?.Invoke(true, selectedItems);
        }

        public bool CanConfirm() => HasAnySelectedItems;

        [RelayCommand]
        public async Task Refresh() => await LoadDataAsync();

        /// <summary>
        /// Search and Refresh run the same reload; Search takes its filter text from SearchQuery as
        /// it is at that moment.
        /// </summary>
        [RelayCommand]
        public async Task Search() => await LoadDataAsync();

        #endregion
    }

}
