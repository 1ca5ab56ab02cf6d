/*
 * Reads the VPN data from the web API through the request service, which adds the session token.
 * Servers are addressed by their Config name; the protocol goes in the query in lower case.
 * ResolveIp is polled every second by the main screen, so its failures return null and are logged
 * only at Debug level.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Evvivia.Models.Enums;
using Evvivia.Models.Models;
using Evvivia.Models.Vpn.ResponseModels;
using Evvivia.Services.Http;
using Serilog;

namespace Evvivia.Services.Vpn.VpnSessionService;

public class VpnSessionService : IVpnSessionService
{
    private readonly IRequestService _requestService;

    public VpnSessionService(IRequestService requestService)
    {
        _requestService = requestService;
    }

    public Task<List<ServerModel>> GetServerList()
    {
        return _requestService.GetAsync<List<ServerModel>>("vpn/servers");
    }

    public Task<ServerDetailsResponseModel> GetServerDetails(ServerModel server, Protocol protocol)
    {
        string protocolName = protocol.ToString().ToLowerInvariant();
        return _requestService.GetAsync<ServerDetailsResponseModel>(
            $"vpn/servers/{Uri.EscapeDataString(server.Config)}?protocol={protocolName}");
    }

    public Task<ConcurrentsResponseModel> GetConcurrents(ServerModel server)
    {
        return _requestService.GetAsync<ConcurrentsResponseModel>(
            $"vpn/servers/{Uri.EscapeDataString(server.Config)}/concurrents");
    }

    public Task<List<OptionResponseModel>> GetOptions()
    {
        return _requestService.GetAsync<List<OptionResponseModel>>("vpn/options");
    }

    public Task<List<StreamResponseModel>> GetStreams()
    {
        return _requestService.GetAsync<List<StreamResponseModel>>("vpn/streams");
    }

    public async Task<IPAddress> ResolveIp()
    {
        try
        {
            // The answer is {"ip": "..."}.
            JsonElement answer = await _requestService.GetAsync<JsonElement>("ip");
            return IPAddress.Parse(answer.GetProperty("ip").GetString());
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Unable to resolve the public IP address");
            return null;
        }
    }
}
