// Stand-in for the NuGet package Notification.Wpf, which is not served here.
namespace Notification.Wpf;

/// <summary>What a toast shows.</summary>
public class NotificationContent
{
    public string? Title { get; set; }

    public string? Message { get; set; }

    public NotificationType Type { get; set; }

    /// <summary>Shown left of the text when set (any WPF content).</summary>
    public object? Icon { get; set; }
}
