// Stand-in for the NuGet package BusyIndicator.Wpf, which is not served here.
namespace BusyIndicator.Wpf.Interfaces;

/// <summary>
/// The project only imports this namespace (a leftover <c>using</c>) and calls nothing in it;
/// this empty interface exists so that the namespace does.
/// </summary>
public interface IBusyIndicator
{
}
