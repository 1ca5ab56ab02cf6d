/*
 * Shows a connection state with an icon geometry and three state texts, and counts how long the
 * connection has been up. Setting IsConnected to true starts a one-second dispatcher timer, and
 * each tick adds one second to ConnectionTime. Setting IsConnected to false resets ConnectionTime
 * to zero and stops the timer. The timer is the only state an instance keeps outside its
 * dependency properties.
 */
namespace Evvivia.Themes.TrafficControls.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

public class ConnectionLabel : Control
{
    public static readonly DependencyProperty GeometryProperty
        = DependencyProperty.Register(
            nameof(Geometry),
            typeof(Geometry),
            typeof(ConnectionLabel),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty ConnectedTextProperty
        = DependencyProperty.Register(
            nameof(ConnectedText),
            typeof(string),
            typeof(ConnectionLabel),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty NotConnectedTextProperty
        = DependencyProperty.Register(
            nameof(NotConnectedText),
            typeof(string),
            typeof(ConnectionLabel),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty ConnectingTextProperty
        = DependencyProperty.Register(
            nameof(ConnectingText),
            typeof(string),
            typeof(ConnectionLabel),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// Only this property has a change callback, and that callback is the only place that starts or
    /// stops the count.
    /// </summary>
    public static readonly DependencyProperty IsConnectedProperty
        = DependencyProperty.Register(
            nameof(IsConnected),
            typeof(bool),
            typeof(ConnectionLabel),
            new PropertyMetadata(
                false,
                OnIsConnectedPropertyChangedCallback
            )
        );

    public static readonly DependencyProperty IsConnectingProperty
        = DependencyProperty.Register(
            nameof(IsConnecting),
            typeof(bool),
            typeof(ConnectionLabel),
            new PropertyMetadata(false)
        );

    /// <summary>
    /// Holds the elapsed connected time and starts at zero. It can also be set from outside, and
    /// later ticks keep adding to whatever value was set.
    /// </summary>
    public static readonly DependencyProperty ConnectionTimeProperty
        = DependencyProperty.Register(
            nameof(ConnectionTime),
            typeof(TimeSpan),
            typeof(ConnectionLabel),
            new PropertyMetadata(default(TimeSpan))
        );

    /// <summary>
    /// Created once per instance in the constructor. Its Tick runs on the dispatcher of the thread
    /// that built the control, which is the thread allowed to set ConnectionTime.
    /// </summary>
    private readonly DispatcherTimer _timer;

    static ConnectionLabel() =>
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ConnectionLabel),
            new FrameworkPropertyMetadata(typeof(ConnectionLabel))
        );

    public ConnectionLabel()
    {
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        _timer.Tick += OnTimerTick;
        // A running timer is held by the dispatcher, so it stops while the control is out of the
        // tree and goes on counting when it comes back still connected.
        Unloaded += (_, _) => _timer.Stop();
        Loaded += (_, _) => { if (IsConnected) _timer.Start(); };
    }

    public Geometry Geometry
    {
        get => (Geometry)GetValue(GeometryProperty);
        set => SetValue(GeometryProperty, value);
    }

    public string ConnectedText
    {
        get => (string)GetValue(ConnectedTextProperty);
        set => SetValue(ConnectedTextProperty, value);
    }

    public string NotConnectedText
    {
        get => (string)GetValue(NotConnectedTextProperty);
        set => SetValue(NotConnectedTextProperty, value);
    }

    public string ConnectingText
    {
        get => (string)GetValue(ConnectingTextProperty);
        set => SetValue(ConnectingTextProperty, value);
    }

    public bool IsConnected
    {
        get => (bool)GetValue(IsConnectedProperty);
        set => SetValue(IsConnectedProperty, value);
    }

    public bool IsConnecting
    {
        get => (bool)GetValue(IsConnectingProperty);
        set => SetValue(IsConnectingProperty, value);
    }

    public TimeSpan ConnectionTime
    {
        get => (TimeSpan)GetValue(ConnectionTimeProperty);
        set => SetValue(ConnectionTimeProperty, value);
    }

    private static void OnIsConnectedPropertyChangedCallback(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e
    )
    {
        // WPF raises this callback only when the value actually changes, so setting true twice
        // neither restarts nor resets the count.
        if (d is ConnectionLabel connectionLabel &&
            e.NewValue is bool isConnected)
            connectionLabel.OnIsConnectedPropertyChanged(isConnected);
    }

    private void OnIsConnectedPropertyChanged(bool isConnected)
    {
        if (isConnected)
        {
            _timer.Start();
        }
        else
        {
            // Resets before stopping. For example, 00:01:30 drops to 00:00:00 on disconnect, and
            // after reconnecting the first tick shows 00:00:01.
            ConnectionTime = TimeSpan.Zero;
            _timer.Stop();
        }
    }

    /// <summary>
    /// Counts ticks rather than reading a clock, so the value equals the number of ticks received.
    /// Three ticks give 00:00:03.
    /// </summary>
    private void OnTimerTick(object sender, EventArgs e) => ConnectionTime = ConnectionTime.Add(TimeSpan.FromSeconds(1));
}
