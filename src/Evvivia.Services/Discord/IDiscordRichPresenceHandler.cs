/*
 * The client's Discord status. The handler keeps the current presence, so the user's Discord
 * toggle can clear it and later apply it again.
 */
using DiscordRPC;

namespace Evvivia.Services.Discord;

public interface IDiscordRichPresenceHandler
{
    /// <summary>
    /// Makes the idle presence current and applies it.
    /// </summary>
    void IdlePresence();

    /// <summary>
    /// Makes the presence current and applies it.
    /// </summary>
    void UpdateRichPresence(RichPresence presence);

    /// <summary>
    /// Applies the current presence again after ClearPresence.
    /// </summary>
    void ApplyCurrentPresence();

    /// <summary>
    /// Clears the status shown in Discord; later updates are kept but not applied until
    /// ApplyCurrentPresence.
    /// </summary>
    void ClearPresence();
}
