namespace Shared.Client.Wpf.ViewModels;

public class ZoneGroupViewModel
{
    public ZoneGroupViewModel(List<int> zoneGroups)
    {
        ZoneGroups = zoneGroups;
    }

    public List<int> ZoneGroups { get; }

    public override string ToString() => $"Pistas {string.Join(", ", ZoneGroups)}";
}
