// Stand-in for the NuGet package Notification.Wpf, which is not served here.
namespace Notification.Wpf;

public enum NotificationType
{
    None,
    Error,
}
