/*
 * Signing in, restoring the saved session at start-up, and reading the application configuration
 * (latest version and its download address) from the web API.
 */
using System.Threading.Tasks;
using Evvivia.Models.Interfaces;
using Evvivia.Models.Vpn.ResponseModels;

namespace Evvivia.Services.Authorization;

public interface IAuthorizationService
{
    /// <summary>
    /// Throws UnauthorizedAccessException for wrong credentials, InvalidApiResponseException with
    /// the API's message for any other refusal, and OpenVpnCredentialsFileException when the
    /// OpenVPN credentials file cannot be written.
    /// </summary>
    Task<LoginResponseModel> Login(string email, string password);

    bool SavedSessionExists();

    /// <summary>
    /// Throws FileNotFoundException without a saved session, SessionExpiredException when its expiry
    /// has passed, UnauthorizedAccessException when the API refuses its token,
    /// InvalidApiResponseException for any other refusal, and OpenVpnCredentialsFileException when
    /// the OpenVPN credentials file cannot be written.
    /// </summary>
    Task CreateFromExisting();

    Task<IAppConfigResponseModel> GetAppConfig();
}
