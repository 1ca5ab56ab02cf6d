/*
 * User-scoped VPN preferences kept in the user's settings file by ApplicationSettingsBase, which
 * also supplies Upgrade. Each setter saves at once.
 */
using System.Configuration;
using Evvivia.Models.Enums;

namespace Evvivia.Services.Settings.Vpn;

public class VpnSettings : ApplicationSettingsBase, IVpnSettings
{
    [UserScopedSetting]
    [DefaultSettingValue("Udp")]
    public Protocol SelectedProtocol
    {
        get => (Protocol)this[nameof(SelectedProtocol)];
        set
        {
            this[nameof(SelectedProtocol)] = value;
            Save();
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool Killswitch
    {
        get => (bool)this[nameof(Killswitch)];
        set
        {
            this[nameof(Killswitch)] = value;
            Save();
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool DiscordRichPresence
    {
        get => (bool)this[nameof(DiscordRichPresence)];
        set
        {
            this[nameof(DiscordRichPresence)] = value;
            Save();
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool ConnectOnStartup
    {
        get => (bool)this[nameof(ConnectOnStartup)];
        set
        {
            this[nameof(ConnectOnStartup)] = value;
            Save();
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool StreamerMode
    {
        get => (bool)this[nameof(StreamerMode)];
        set
        {
            this[nameof(StreamerMode)] = value;
            Save();
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool ConfirmDisconnect
    {
        get => (bool)this[nameof(ConfirmDisconnect)];
        set
        {
            this[nameof(ConfirmDisconnect)] = value;
            Save();
        }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string LastSelectedServer
    {
        get => (string)this[nameof(LastSelectedServer)];
        set
        {
            this[nameof(LastSelectedServer)] = value;
            Save();
        }
    }
}
