/*
 * The VPN data the main screen and the OpenVPN manager read from the web API: the server list, a
 * server's OpenVPN configuration and load, the extra OpenVPN options, the streamer-mode routes and
 * the machine's public address.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Models.Vpn.ResponseModels;

namespace Evvivia.Services.Vpn.VpnSessionService;

public interface IVpnSessionService
{
    Task<List<ServerModel>> GetServerList();

    Task<ServerDetailsResponseModel> GetServerDetails(ServerModel server, Protocol protocol);

    Task<ConcurrentsResponseModel> GetConcurrents(ServerModel server);

    Task<List<OptionResponseModel>> GetOptions();

    Task<List<StreamResponseModel>> GetStreams();

    /// <summary>
    /// The public address the API sees, or null when it cannot be had; never throws.
    /// </summary>
    Task<IPAddress> ResolveIp();
}
