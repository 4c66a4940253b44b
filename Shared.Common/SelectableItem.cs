/*
 * Wraps a fixed item with a selection flag that raises change notifications, so bound views can
 * track which items are checked.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Shared.Common
{
    public partial class SelectableItem<T> : ObservableObject
    {
        public T Item { get; }
        [ObservableProperty] private bool isSelected;

        public SelectableItem(T item, bool isSelected = false)
        {
            Item = item;
            IsSelected = isSelected;
        }
    }
}
