// Stand-in for the NuGet package Notification.Wpf, which is not served here.
using System.Windows.Media;

namespace Notification.Wpf.Constants;

/// <summary>Toast colours. A brush set here is frozen, so the UI thread can use it whichever thread set it.</summary>
public static class NotificationConstants
{
    private static Brush _defaultBackgroundColor = Brushes.DimGray;
    private static Brush _errorBackgroundColor = Brushes.DarkRed;

    /// <summary>Background of <see cref="NotificationType.None"/> toasts.</summary>
    public static Brush DefaultBackgroundColor
    {
        get => _defaultBackgroundColor;
        set => _defaultBackgroundColor = Frozen(value);
    }

    /// <summary>Background of <see cref="NotificationType.Error"/> toasts.</summary>
    public static Brush ErrorBackgroundColor
    {
        get => _errorBackgroundColor;
        set => _errorBackgroundColor = Frozen(value);
    }

    private static Brush Frozen(Brush brush) => brush.IsFrozen ? brush : (Brush)brush.GetAsFrozen();
}
