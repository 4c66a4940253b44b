/*
 * Wraps track numbers; its text is "Pistas" and the numbers joined, e.g. "Pistas 1, 3".
 */
namespace Shared.Client.Wpf.ViewModels;

public class ZoneGroupViewModel
{
    public ZoneGroupViewModel(List<int> tracks)
    {
        Tracks = tracks;
    }

    public List<int> Tracks { get; }

    public override string ToString() => $"Pistas {string.Join(", ", Tracks)}";
}
