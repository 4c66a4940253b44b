using System.ComponentModel;
using System.Globalization;

namespace Shared.Wpf.GroupDescriptions;

/// <summary>Groups items by an object of theirs (the group's name), two objects being the same group when their keys are equal.</summary>
public class ObjectByKeyGroupDescription<TItem, TGroup, TKey> : GroupDescription
{
    private readonly Func<TItem, TGroup?> _groupSelector;
    private readonly Func<TGroup?, TKey> _keySelector;

    public ObjectByKeyGroupDescription(Func<TItem, TGroup?> groupSelector, Func<TGroup?, TKey> keySelector)
    {
        _groupSelector = groupSelector;
        _keySelector = keySelector;
    }

    public override object? GroupNameFromItem(object item, int level, CultureInfo culture)
        => item is TItem typedItem ? _groupSelector(typedItem) : null;

    public override bool NamesMatch(object groupName, object itemName)
    {
        if (groupName is TGroup group && itemName is TGroup itemGroup)
            return EqualityComparer<TKey>.Default.Equals(_keySelector(group), _keySelector(itemGroup));

        return base.NamesMatch(groupName, itemName);
    }
}
