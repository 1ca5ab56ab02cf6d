/*
 * The states a VPN connection can be in, including a failure.
 */
namespace Evvivia.Models.Vpn.Enums;

public enum ConnectionStatus
{
    Disconnected,
    Connecting,
    Connected,
    Failed
}
