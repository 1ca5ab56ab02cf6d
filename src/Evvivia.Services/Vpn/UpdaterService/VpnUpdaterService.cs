/*
 * Compares the application's own version with the current version in the web API's application
 * configuration; a newer API version means an update is due.
 */
using System;
using System.Threading.Tasks;
using Evvivia.Configuration.Vpn;
using Evvivia.Models.Interfaces;
using Evvivia.Services.Authorization;
using Evvivia.Services.Updater;

namespace Evvivia.Services.Vpn.UpdaterService;

public class VpnUpdaterService : IUpdaterService
{
    private readonly IAuthorizationService _authorizationService;

    public VpnUpdaterService(IAuthorizationService authorizationService)
    {
        _authorizationService = authorizationService;
    }

    public Version GetCurrentVersion()
    {
        return VpnConfiguration.GetApplicationVersion();
    }

    public async Task<bool> HasNewUpdate()
    {
        IAppConfigResponseModel config = await _authorizationService.GetAppConfig();
        return config.CurrentVersion > GetCurrentVersion();
    }
}
