/*
 * Sends the web API's requests over one HttpClient whose base address and User-Agent are fixed at
 * construction. Bodies are JSON with the web defaults (camelCase names, case-insensitive reading)
 * and enums as their member names. A non-success status becomes an HttpRequestException carrying
 * the status code; its message is the API's "message" field when the body has one, else the
 * status's reason phrase.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Evvivia.Services.Http;

public class RequestService : IRequestService
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly HttpClient _httpClient;

    public string UserAgent { get; }

    /// <summary>
    /// Read when each request is built, so a change applies to the next request and never alters
    /// the shared client's default headers while another request is in flight.
    /// </summary>
    public string SessionToken { get; set; }

    public RequestService(string baseUrl, string userAgent)
    {
        UserAgent = userAgent;
        _httpClient = new HttpClient
        {
            BaseAddress = new Uri(baseUrl)
        };
        _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
    }

    public Task<T> GetAsync<T>(string path)
    {
        return SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, path));
    }

    public Task<T> PostAsync<T>(string path, object body)
    {
        return SendAsync<T>(new HttpRequestMessage(HttpMethod.Post, path)
        {
            Content = JsonContent.Create(body, options: JsonOptions)
        });
    }

    private async Task<T> SendAsync<T>(HttpRequestMessage request)
    {
        using (request)
        {
            if (!string.IsNullOrEmpty(SessionToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", SessionToken);
            }

            using HttpResponseMessage response = await _httpClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                string message = await ReadErrorMessageAsync(response);
                throw new HttpRequestException(message, null, response.StatusCode);
            }

            return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
        }
    }

    /// <summary>
    /// The API explains a refusal as {"message": "..."}; any other body, or none, falls back to the
    /// reason phrase.
    /// </summary>
    private static async Task<string> ReadErrorMessageAsync(HttpResponseMessage response)
    {
        string fallback = response.ReasonPhrase ?? response.StatusCode.ToString();
        string body = await response.Content.ReadAsStringAsync();
        if (string.IsNullOrWhiteSpace(body))
        {
            return fallback;
        }

        try
        {
            using JsonDocument document = JsonDocument.Parse(body);
            if (document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("message", out JsonElement message)
                && message.ValueKind == JsonValueKind.String
                && !string.IsNullOrEmpty(message.GetString()))
            {
                return message.GetString();
            }
        }
        catch (JsonException)
        {
            // Not JSON (an HTML error page, say): the reason phrase is used instead.
        }

        return fallback;
    }
}
