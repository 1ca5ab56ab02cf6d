/*
 * Sends the client's status to Discord through a DiscordRpcClient created and started in the
 * constructor. The current presence is always kept; while the status is cleared, updates only
 * change the kept presence, and ApplyCurrentPresence sends it again.
 */
using DiscordRPC;

namespace Evvivia.Services.Discord;

public class DiscordRichPresenceHandler : IDiscordRichPresenceHandler
{
    private readonly DiscordRpcClient _discordRpcClient;
    private readonly string _name;
    private readonly string _uri;

    private RichPresence? _currentPresence;
    private bool _isCleared;

    public DiscordRichPresenceHandler(string clientId, string name, string uri)
    {
        _name = name;
        _uri = uri;

        _discordRpcClient = new DiscordRpcClient(clientId);
        _discordRpcClient.Initialize();
    }

    public void IdlePresence()
    {
        UpdateRichPresence(new RichPresence
        {
            Details = "Idle",
            State = _name,
            Buttons = new[]
            {
                new Button { Label = $"Visit {_name}", Url = _uri }
            }
        });
    }

    public void UpdateRichPresence(RichPresence presence)
    {
        _currentPresence = presence;

        if (!_isCleared) _discordRpcClient.SetPresence(presence);
    }

    public void ApplyCurrentPresence()
    {
        _isCleared = false;

        _discordRpcClient.SetPresence(_currentPresence);
    }

    public void ClearPresence()
    {
        _isCleared = true;

        _discordRpcClient.ClearPresence();
    }
}
