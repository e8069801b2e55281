/*
 * Exchanges a caller-supplied authorization token for a JsonWebToken by posting to a JsAuth
 * endpoint chosen by ResolveJsAuthUrl. The reply is read first as a wrapped ApiReturnValue and
 * then as a bare token. A non-success status and every exception are logged and returned as
 * (false, null) instead of being thrown.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Legacy.ApiClients;

internal sealed class LegacyAuthApiClient : ILegacyAuthApiClient
{
    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    /// <summary>
    /// A single HttpClient is shared by all instances, so connections are reused across calls.
    /// Headers are set on each HttpRequestMessage, never on the shared client.
    /// </summary>
    private static readonly HttpClient JsAuthClient = new HttpClient();
    private readonly ILegacyOptions _legacyOptions;
    private readonly IHttpClientProvider _httpClientProvider;

    public LegacyAuthApiClient(ILegacyOptions legacyOptions, IHttpClientProvider httpClientProvider)
    {
        _legacyOptions = legacyOptions;
        _httpClientProvider = httpClientProvider;
    }

    public async Task<(bool Success, JsonWebToken? Token)> JsAuthAsync(string mainServer, string authTokenType, string authToken, Guid idUser)
    {
        try
        {
            var method = HttpMethod.Post;
            var url = ResolveJsAuthUrl(mainServer);
            // An empty Guid adds no query parameter. Any other id is appended with ? or &,
            // depending on whether the URL already holds a query. For example, base/api/JsAuth
            // becomes base/api/JsAuth?idUser=<guid>.
            if (idUser != Guid.Empty)
            {
                url = url.Contains('?') ? url + "&idUser=" + idUser : url + "?idUser=" + idUser;
            }

            var client = JsAuthClient;
            using var req = new HttpRequestMessage(method, url);
            req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            req.Headers.Authorization = new AuthenticationHeaderValue(authTokenType, authToken);
            // The body is the Guid serialized as a JSON string, and it is sent even when the id is
            // empty.
            req.Content = new StringContent(JsonConvert.SerializeObject(idUser), Encoding.UTF8, "application/json");

            var response = await client.SendAsync(req);
            var text = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                Log.Error("JsAuth returned status {StatusCode}", (int)response.StatusCode);
                return (false, null);
            }

            // A wrapped reply with non-null Data is returned at once. A null Data or a parse error
            // falls through to the bare-token parse below.
            try
            {
                var wrapped = JsonConvert.DeserializeObject<ApiReturnValue<JsonWebToken>>(text);
                if (wrapped?.Data != null)
                {
                    return ((wrapped.Success || wrapped.Data != null), wrapped.Data);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to deserialize wrapped JsAuth response.");
            }

            // If this parse throws, the outer catch returns (false, null). A body of JSON null
            // also yields (false, null).
            var plain = JsonConvert.DeserializeObject<JsonWebToken>(text);
            return (plain != null, plain);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "JsAuth failed.");
            return (false, null);
        }
    }

    private string ResolveJsAuthUrl(string mainServer)
    {
        if (_legacyOptions.UseLocalJsAuth)
        {
            return "http://localhost:12345/api/JsAuth";
        }

        // A null or blank server falls back to the fixed default address. Trailing slashes are
        // trimmed first, so "server/" becomes "server/api/JsAuth".
        var baseServer = mainServer?.TrimEnd('/') ?? string.Empty;
        if (!string.IsNullOrWhiteSpace(baseServer))
        {
            return baseServer + "/api/JsAuth";
        }

        return "https://api.auth-backend.example/api/JsAuth";
    }
}
