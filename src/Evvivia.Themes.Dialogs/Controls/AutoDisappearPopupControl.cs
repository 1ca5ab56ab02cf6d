/*
 * Shows a templated popup by setting IsControlVisible, and can hide it again after a set time.
 * Show and Hide both stop any running timer first, so a new call replaces the earlier countdown
 * instead of adding a second one. The timer fires on a worker thread, so the hide is sent back to
 * the UI thread through the dispatcher service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Evvivia.Services.Dispatcher;

namespace Evvivia.Themes.Dialogs.Controls;

public abstract class AutoDisappearPopupControl : Control, IDisposable
{
    public static readonly DependencyProperty IsControlVisibleProperty =
        DependencyProperty.Register(nameof(IsControlVisible), typeof(bool), typeof(AutoDisappearPopupControl));

    public bool IsControlVisible
    {
        get => (bool)GetValue(IsControlVisibleProperty);
        set => SetValue(IsControlVisibleProperty, value);
    }

    private readonly IDispatcherService _dispatcherService;
    private System.Timers.Timer? _autoDisappearTimer;

    protected AutoDisappearPopupControl(IDispatcherService dispatcherService)
    {
        _dispatcherService = dispatcherService;
    }

    public void Show()
    {
        // Stops a countdown left over from an earlier ShowAutoDisappear, so a plain Show stays up
        // until Hide is called.
        Dispose();

        IsControlVisible = true;
    }

    public void ShowAutoDisappear(TimeSpan duration)
    {
        Show();

        _autoDisappearTimer = new System.Timers.Timer();
        _autoDisappearTimer.Elapsed += OnAutoDisappearTimerElapsed;
        // Example: a two-second duration gives an Interval of 2000 ms; a zero or negative duration
        // makes the Interval setter throw.
        _autoDisappearTimer.Interval = duration.TotalMilliseconds;
        _autoDisappearTimer.Start();
    }

    public void Hide()
    {
        IsControlVisible = false;

        Dispose();
    }

    private void OnAutoDisappearTimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        // Checked on the UI thread, where Show and Hide run: a late callback of a timer that a
        // newer Show replaced or stopped leaves that show alone.
        _dispatcherService.InvokeAsync(() =>
        {
            if (sender != _autoDisappearTimer) return;
            Dispose();
            IsControlVisible = false;
        }, DispatcherPriority.Normal);
    }

    public void Dispose()
    {
        _autoDisappearTimer?.Stop();
        _autoDisappearTimer?.Dispose();
        _autoDisappearTimer = null;
    }
}
