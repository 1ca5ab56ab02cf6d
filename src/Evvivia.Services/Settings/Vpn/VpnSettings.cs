/*
 * User-scoped VPN preferences kept in the user's settings file by ApplicationSettingsBase, which
 * also supplies Upgrade. Each setter saves at once.
 */
using System.Configuration;
using Evvivia.Models.Enums;

namespace Evvivia.Services.Settings.Vpn;

/// <summary>
/// Each property's name is also its setting key, through nameof in the getter and CallerMemberName
/// in SetAndSave, so renaming a property stops it reading the value saved under the old name.
/// </summary>
public class VpnSettings : SavedSettingsBase, IVpnSettings
{
    /// <summary>
    /// The default string is converted to Protocol by enum member name, so it must match a member
    /// of that enum.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("Udp")]
    public Protocol SelectedProtocol
    {
        get => (Protocol)this[nameof(SelectedProtocol)];
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool Killswitch
    {
        get => (bool)this[nameof(Killswitch)];
        // Every set calls Save, which writes all these settings to the file, so setting several
        // properties writes it several times.
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool DiscordRichPresence
    {
        get => (bool)this[nameof(DiscordRichPresence)];
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool ConnectOnStartup
    {
        get => (bool)this[nameof(ConnectOnStartup)];
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("False")]
    public bool StreamerMode
    {
        get => (bool)this[nameof(StreamerMode)];
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("True")]
    public bool ConfirmDisconnect
    {
        get => (bool)this[nameof(ConfirmDisconnect)];
        set => SetAndSave(value);
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string LastSelectedServer
    {
        get => (string)this[nameof(LastSelectedServer)];
        set => SetAndSave(value);
    }
}
