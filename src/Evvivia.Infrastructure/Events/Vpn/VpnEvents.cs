/*
 * Messages about the tunnel and the settings that change how it runs.
 */
using Evvivia.Models.Enums;
using Prism.Events;

namespace Evvivia.Infrastructure.Events.Vpn;

public class CancelVpnEvent : PubSubEvent
{
}

public class VpnConnectedEvent : PubSubEvent
{
}

public class VpnDisconnectedEvent : PubSubEvent
{
}

/// <summary>
/// Carries the message shown to the user.
/// </summary>
public class VpnFailedEvent : PubSubEvent<string>
{
}

public class ProtocolChangedEvent : PubSubEvent<Protocol>
{
}

public class DiscordRichPresenceChangedEvent : PubSubEvent<bool>
{
}

public class KillswitchChangedEvent : PubSubEvent<bool>
{
}

public class KillswitchFiredEvent : PubSubEvent
{
}
