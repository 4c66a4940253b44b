// Stand-in for the NuGet package Notification.Wpf, which is not served here.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Notification.Wpf.Constants;

namespace Notification.Wpf;

/// <summary>
/// Shows toasts: small topmost windows in the bottom right corner of the work area, stacked upwards,
/// each closing after its expiration time (or on click).
/// </summary>
public class NotificationManager
{
    private static readonly TimeSpan DefaultExpirationTime = TimeSpan.FromSeconds(5);
    private const double ToastWidth = 350;
    private const double ToastGap = 8;

    private readonly Dispatcher? _dispatcher;
    private readonly List<Window> _openToasts = [];

    /// <param name="dispatcher">The UI thread's dispatcher; null uses the application's.</param>
    public NotificationManager(Dispatcher? dispatcher = null)
    {
        _dispatcher = dispatcher;
    }

    /// <summary>Shows a toast; callable from any thread.</summary>
    /// <param name="content">A <see cref="NotificationContent"/>, or anything whose text is shown.</param>
    /// <param name="areaName">Not used here: toasts always get their own window.</param>
    /// <param name="expirationTime">How long the toast stays; null means 5 seconds.</param>
    /// <param name="onClick">Called when the toast is clicked.</param>
    /// <param name="onClose">Called when the toast has closed.</param>
    /// <param name="closeOnClick">Whether a click closes the toast.</param>
    /// <param name="showXbtn">Whether the toast has a close button.</param>
    public void Show(object content, string areaName = "", TimeSpan? expirationTime = null, Action? onClick = null,
        Action? onClose = null, bool closeOnClick = true, bool showXbtn = false)
    {
        var dispatcher = _dispatcher ?? Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        if (dispatcher.CheckAccess())
            ShowToast(dispatcher, content, expirationTime ?? DefaultExpirationTime, onClick, onClose, closeOnClick, showXbtn);
        else
            dispatcher.BeginInvoke(() =>
                ShowToast(dispatcher, content, expirationTime ?? DefaultExpirationTime, onClick, onClose, closeOnClick, showXbtn));
    }

    private void ShowToast(Dispatcher dispatcher, object content, TimeSpan expirationTime, Action? onClick, Action? onClose,
        bool closeOnClick, bool showXbtn)
    {
        var notification = content as NotificationContent ?? new NotificationContent { Message = content?.ToString() };

        var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        if (!string.IsNullOrEmpty(notification.Title))
            text.Children.Add(new TextBlock
            {
                Text = notification.Title,
                FontWeight = FontWeights.Bold,
                FontSize = 14,
                Foreground = Brushes.White,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 4),
            });
        text.Children.Add(new TextBlock
        {
            Text = notification.Message,
            Foreground = Brushes.White,
            TextWrapping = TextWrapping.Wrap,
        });

        var layout = new DockPanel { Margin = new Thickness(12) };
        var window = new Window
        {
            WindowStyle = WindowStyle.None,
            ResizeMode = ResizeMode.NoResize,
            Topmost = true,
            ShowInTaskbar = false,
            ShowActivated = false,
            WindowStartupLocation = WindowStartupLocation.Manual,
            Width = ToastWidth,
            SizeToContent = SizeToContent.Height,
            Background = notification.Type == NotificationType.Error
                ? NotificationConstants.ErrorBackgroundColor
                : NotificationConstants.DefaultBackgroundColor,
            Content = layout,
        };

        if (showXbtn)
        {
            var close = new Button
            {
                Content = "\u2715",
                Foreground = Brushes.White,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Top,
                Padding = new Thickness(4, 0, 4, 0),
            };
            close.Click += (_, _) => window.Close();
            DockPanel.SetDock(close, Dock.Right);
            layout.Children.Add(close);
        }
        if (notification.Icon is not null)
        {
            var icon = new ContentControl { Content = notification.Icon, Margin = new Thickness(0, 0, 12, 0) };
            DockPanel.SetDock(icon, Dock.Left);
            layout.Children.Add(icon);
        }
        layout.Children.Add(text);

        var timer = new DispatcherTimer(expirationTime, DispatcherPriority.Normal, (_, _) => window.Close(), dispatcher);
        window.MouseLeftButtonUp += (_, _) =>
        {
            onClick?.Invoke();
            if (closeOnClick) window.Close();
        };
        window.Closed += (_, _) =>
        {
            timer.Stop();
            _openToasts.Remove(window);
            PlaceToasts();
            onClose?.Invoke();
        };

        _openToasts.Add(window);
        window.Show();
        PlaceToasts();
        timer.Start();
    }

    /// <summary>Stacks the open toasts upwards from the bottom right corner, oldest at the bottom.</summary>
    private void PlaceToasts()
    {
        var area = SystemParameters.WorkArea;
        var bottom = area.Bottom;
        foreach (var toast in _openToasts)
        {
            bottom -= ToastGap + toast.ActualHeight;
            toast.Left = area.Right - ToastGap - toast.ActualWidth;
            toast.Top = bottom;
        }
    }
}
