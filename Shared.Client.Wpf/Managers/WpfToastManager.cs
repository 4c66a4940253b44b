/*
 * Shows toast notifications through Notification.Wpf, with a plain variant and an error variant
 * that differ only in notification type. The static constructor sets the library's shared default
 * and error background colours once, before the first manager is created, so the colours apply to
 * notifications shown after that.
 */
using Notification.Wpf;

using System.Windows.Media;

using Notification.Wpf.Constants;

using Shared.Client.Interfaces;

namespace Shared.Client.Wpf.Managers;

public class WpfToastManager : IToastManager
{
    /// <summary>
    /// Each toast manager owns its own NotificationManager, constructed with a null argument.
    /// </summary>
    private NotificationManager _notificationManager = new(null);

    static WpfToastManager()
    {
        NotificationConstants.DefaultBackgroundColor = new SolidColorBrush(System.Windows.Media.Colors.Orange);
        NotificationConstants.ErrorBackgroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AE2E3E"));
    }

    public void Show(string message, string title = "", string area = "")
    {
        _notificationManager.Show(new NotificationContent
        {
            Title = title,
            Message = message,
            Type = NotificationType.None,
            Icon = null
        },
            area,
            null,
            null,
            null,
            true,
            false);
    }

    public void ShowError(string message, string title = "", string area = "")
    {
        _notificationManager.Show(new NotificationContent
        {
            Title = title,
            Message = message,
            Type = NotificationType.Error,
            Icon = null
        },
            area, null, null, null, true, false);
    }
}
