/*
 * Small enums shared by the modules and services: shortcut actions, the tunnel protocol, the WMI
 * adapter states the kill switch reads and the updater's content type.
 */
namespace Evvivia.Models.Enums;

public enum KeyboardShortcutType
{
    Close,
    Minimize,
    Connect,
    Disconnect,
    OpenServerSelector,
    OpenLogFile,
    Logout,
    Udp,
    Tcp,
    StreamerModeOn,
    StreamerModeOff,
    DiscordRichPresenceOn,
    DiscordRichPresenceOff,
    KillSwitchOn,
    KillSwitchOff
}

public enum Protocol
{
    Udp,
    Tcp
}

/// <summary>
/// Values of Win32_NetworkAdapter.NetConnectionStatus.
/// </summary>
public enum NetConnectionStatus
{
    Disconnected = 0,
    Connected = 2
}

public enum ContentTypeEnum
{
    MandatoryUpdate
}
