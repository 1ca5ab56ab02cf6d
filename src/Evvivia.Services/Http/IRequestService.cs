/*
 * The one HTTP client every web API call goes through: JSON in and out, the fixed User-Agent, and
 * the session token sent as a bearer token once a login or a restored session has set it.
 */
using System.Threading.Tasks;

namespace Evvivia.Services.Http;

public interface IRequestService
{
    /// <summary>
    /// The User-Agent sent with every request; the updater sends it with the installer download.
    /// </summary>
    string UserAgent { get; }

    /// <summary>
    /// Sent as "Authorization: Bearer" on every later request while it is set; null or empty sends
    /// no Authorization header.
    /// </summary>
    string SessionToken { get; set; }

    /// <summary>
    /// GETs path (relative to the base address) and reads the JSON answer as T. A non-success status
    /// throws HttpRequestException with the status code and the API's message or reason phrase.
    /// </summary>
    Task<T> GetAsync<T>(string path);

    /// <summary>
    /// POSTs body as JSON to path and reads the JSON answer as T, with the same errors as GetAsync.
    /// </summary>
    Task<T> PostAsync<T>(string path, object body);
}
