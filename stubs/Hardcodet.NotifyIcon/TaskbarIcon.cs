/*
 * Stand-in for the tray icon library the program was written against, written from this program's
 * callers. H.NotifyIcon serves the same XAML namespace ("http://www.hardcodet.net/taskbar") with its
 * TaskbarIcon, so this adds only the balloon call the main window makes, and the one icon it uses.
 */
using H.NotifyIcon.Core;

namespace Hardcodet.Wpf.TaskbarNotification;

public enum BalloonIcon
{
    Info
}

public static class TaskbarIconExtensions
{
    public static void ShowBalloonTip(this H.NotifyIcon.TaskbarIcon taskbarIcon, string title, string message,
        BalloonIcon symbol)
    {
        taskbarIcon.ShowNotification(title, message, NotificationIcon.Info);
    }
}
