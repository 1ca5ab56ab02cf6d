/*
 * The VPN client's common properties: its product title.
 */
namespace Evvivia.Services.CommonProperties.Vpn;

public class VpnCommonPropertiesService : ICommonPropertiesService
{
    public string Title => "JalveVia";
}
