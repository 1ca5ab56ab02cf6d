/*
 * The stored VPN preferences: protocol, kill switch, Discord presence, connect on start-up,
 * streamer mode, the disconnect confirmation and the last chosen server.
 */
using Evvivia.Models.Enums;

namespace Evvivia.Services.Settings.Vpn;

public interface IVpnSettings
{
    Protocol SelectedProtocol { get; set; }

    bool Killswitch { get; set; }

    bool DiscordRichPresence { get; set; }

    bool ConnectOnStartup { get; set; }

    bool StreamerMode { get; set; }

    bool ConfirmDisconnect { get; set; }

    /// <summary>
    /// The Config name of the last selected server; empty when none.
    /// </summary>
    string LastSelectedServer { get; set; }

    /// <summary>
    /// Copies the values saved by the previous application version, after an update.
    /// </summary>
    void Upgrade();
}
