/*
 * Signs in against the web API and keeps the session. A login or a restored session sets the
 * request service's token, and the VPN user name and password go to the OpenVPN credentials file
 * (user name, then password, one per line) that OpenVPN reads. Login also saves the token and its
 * expiry in the session file, without the credentials, and the next start restores the session
 * from it: an expired one is refused locally, a live one is checked with the API.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Evvivia.Configuration.Vpn;
using Evvivia.Infrastructure.Exceptions;
using Evvivia.Infrastructure.Exceptions.Api;
using Evvivia.Models.Interfaces;
using Evvivia.Models.Vpn.ResponseModels;
using Evvivia.Services.Http;

namespace Evvivia.Services.Authorization.Vpn;

public class VpnAuthorizationService : IAuthorizationService
{
    /// <summary>
    /// The session file holds only the token and the expiry; the credential properties are left
    /// null and therefore not written.
    /// </summary>
    private static readonly JsonSerializerOptions SessionFileOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        WriteIndented = true
    };

    private readonly IRequestService _requestService;

    public VpnAuthorizationService(IRequestService requestService)
    {
        _requestService = requestService;
    }

    public async Task<LoginResponseModel> Login(string email, string password)
    {
        LoginResponseModel response = await AskApi(
            () => _requestService.PostAsync<LoginResponseModel>("auth/login", new { email, password }),
            "The email or password is wrong");

        _requestService.SessionToken = response.Token;
        SaveSession(response);
        WriteOpenVpnCredentials(response);

        return response;
    }

    public bool SavedSessionExists()
    {
        return File.Exists(VpnConfiguration.SessionFilePath);
    }

    public async Task CreateFromExisting()
    {
        if (!SavedSessionExists())
        {
            throw new FileNotFoundException("No saved session", VpnConfiguration.SessionFilePath);
        }

        LoginResponseModel saved = JsonSerializer.Deserialize<LoginResponseModel>(
            await File.ReadAllTextAsync(VpnConfiguration.SessionFilePath), SessionFileOptions);

        if (saved.Expires.ToUniversalTime() <= DateTime.UtcNow)
        {
            throw new SessionExpiredException($"The saved session expired at {saved.Expires.ToUniversalTime():u}");
        }

        _requestService.SessionToken = saved.Token;

        LoginResponseModel response = await AskApi(
            () => _requestService.GetAsync<LoginResponseModel>("auth/session"),
            "The saved session token was refused");

        WriteOpenVpnCredentials(response);
    }

    public async Task<IAppConfigResponseModel> GetAppConfig()
    {
        return await _requestService.GetAsync<AppConfigResponseModel>("app/config");
    }

    /// <summary>
    /// A 401 becomes UnauthorizedAccessException; any other refusal becomes
    /// InvalidApiResponseException with the API's message.
    /// </summary>
    private static async Task<LoginResponseModel> AskApi(Func<Task<LoginResponseModel>> request,
        string unauthorizedMessage)
    {
        try
        {
            return await request();
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
        {
            throw new UnauthorizedAccessException(unauthorizedMessage, ex);
        }
        catch (HttpRequestException ex) when (ex.StatusCode != null)
        {
            throw new InvalidApiResponseException(ex.Message);
        }
    }

    private static void SaveSession(LoginResponseModel response)
    {
        var session = new LoginResponseModel
        {
            Token = response.Token,
            Expires = response.Expires
        };

        Directory.CreateDirectory(Path.GetDirectoryName(VpnConfiguration.SessionFilePath));
        File.WriteAllText(VpnConfiguration.SessionFilePath, JsonSerializer.Serialize(session, SessionFileOptions));
    }

    private static void WriteOpenVpnCredentials(LoginResponseModel response)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(VpnConfiguration.OpenVpnCredentialsFilePath));
            File.WriteAllLines(VpnConfiguration.OpenVpnCredentialsFilePath,
                new[] { response.VpnUsername, response.VpnPassword });
        }
        catch (Exception ex)
        {
            throw new OpenVpnCredentialsFileException("Unable to write the OpenVPN credentials file", ex);
        }
    }
}
