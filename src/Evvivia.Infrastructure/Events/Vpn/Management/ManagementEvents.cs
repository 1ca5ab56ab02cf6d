/*
 * Messages read from the OpenVPN management socket.
 */
using Evvivia.Models;
using Evvivia.Models.Models;
using Prism.Events;

namespace Evvivia.Infrastructure.Events.Vpn.Management;

public class ByteCountMessageReceivedEvent : PubSubEvent<ByteCountModel>
{
}

public class ManagementMessageReceivedEvent : PubSubEvent<ManagementMessageModel>
{
}
