/*
 * A button whose look comes from its own default style, with two bindable values: a connection
 * status and a separate "connecting" flag. Both are plain dependency properties that the template
 * can react to.
 */
namespace Evvivia.Themes.TrafficControls.Controls;

using System.Windows;
using System.Windows.Controls;
using Models.Vpn.Enums;

public class ConnectButton : Button
{
    /// <summary>
    /// Starts at Disconnected and binds two-way by default, so a binding written without a Mode
    /// also writes changes back to its source.
    /// </summary>
    public static readonly DependencyProperty ConnectionStatusProperty
        = DependencyProperty.Register(
            nameof(ConnectionStatus),
            typeof(ConnectionStatus),
            typeof(ConnectButton),
            new FrameworkPropertyMetadata(
                ConnectionStatus.Disconnected,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
            )
        );

    public static readonly DependencyProperty IsConnectingProperty
        = DependencyProperty.Register(
            nameof(IsConnecting),
            typeof(bool),
            typeof(ConnectButton),
            new PropertyMetadata(false)
        );

    /// <summary>
    /// Makes WPF look up a default style keyed by this type instead of reusing Button's.
    /// </summary>
    static ConnectButton() =>
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ConnectButton),
            new FrameworkPropertyMetadata(typeof(ConnectButton))
        );

    public ConnectionStatus ConnectionStatus
    {
        get => (ConnectionStatus)GetValue(ConnectionStatusProperty);
        set => SetValue(ConnectionStatusProperty, value);
    }

    public bool IsConnecting
    {
        get => (bool)GetValue(IsConnectingProperty);
        set => SetValue(IsConnectingProperty, value);
    }
}
