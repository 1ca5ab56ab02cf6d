/*
 * Stand-in for the tray icon library the program was written against, written from this program's
 * callers: the tray icon itself comes from H.NotifyIcon, and this adds the balloon call the main
 * window makes.
 */
using System.Windows.Markup;
using H.NotifyIcon.Core;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification;

public enum BalloonIcon
{
    None,
    Info,
    Warning,
    Error
}

public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
{
    public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
    {
        ShowNotification(title, message, symbol switch
        {
            BalloonIcon.Info => NotificationIcon.Info,
            BalloonIcon.Warning => NotificationIcon.Warning,
            BalloonIcon.Error => NotificationIcon.Error,
            _ => NotificationIcon.None
        });
    }
}
