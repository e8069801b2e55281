/*
 * Signs in by POSTing email and password as JSON to an auth endpoint under the given ApiCore base
 * URL, then turns the reply into a Success or Failure result. A non-2xx status becomes a Failure
 * whose message is pulled from the JSON error body, falling back to a generic status text. Thrown
 * errors become a Failure with status 0, while cancellation propagates. On success the bearer JWT
 * payload is decoded for a user id and its exp, which outranks the server's expiration field.
 * Failure text from the response or an exception has the password redacted and then goes through
 * the shared log sanitizer.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Api;

internal sealed class CredentialAuthApiClient : ICredentialAuthApiClient
{
    /// <summary>
    /// Within this class it only labels log lines; the request URL is built from the relative URL
    /// below.
    /// </summary>
    internal const string AuthByCredentialsRoute = "api/User/AuthByCredentials";

    /// <summary>
    /// Joined to the caller's ApiCore base URL by ApiCoreHelper.BuildRequestUrl.
    /// </summary>
    private const string AuthByCredentialsRelativeUrl = "User/AuthByCredentials";

    /// <summary>
    /// Put in place of the submitted password in failure text and in the request DTO's ToString.
    /// </summary>
    private const string Redacted = "***REDACTED***";

    private const string AcceptHeader = "application/json, text/plain;q=0.9, */*;q=0.8";

    private const string UserAgent =
        "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:80.0) Gecko/20100101 Firefox/80.0";

    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    private readonly IFlurlClient _client;

    public CredentialAuthApiClient(IHttpClientProvider httpClientProvider)
    {
        _client = new FlurlClient();
    }

    public async Task<CredentialAuthResult> SignInWithCredentialsAsync(
        string apiCoreUrl,
        string email,
        string password,
        CancellationToken cancellationToken = default)
    {
        // Only the base URL is validated; a null email or password is sent as an empty string.
        if (string.IsNullOrWhiteSpace(apiCoreUrl))
        {
            throw new ArgumentException("ApiCore URL is required for credential sign-in.", nameof(apiCoreUrl));
        }

        // Kept for later redaction; when it is empty, SanitizeCredentialText skips the replacement
        // step.
        var submittedPassword = password ?? string.Empty;
        var url = ApiCoreHelper.BuildRequestUrl(apiCoreUrl, AuthByCredentialsRelativeUrl);
        var request = new CredentialAuthRequest
        {
            Email = email ?? string.Empty,
            Password = submittedPassword
        };

        Log.Info("Credential sign-in request. endpoint={Endpoint}", AuthByCredentialsRoute);

        try
        {
            // AllowAnyHttpStatus stops Flurl from throwing on a non-2xx reply, so the status can
            // be mapped to a Failure below instead of landing in the generic catch.
            var response = await _client
                .Request(url)
                .WithHeader("User-Agent", UserAgent)
                .WithHeader("Accept", AcceptHeader)
                .AllowAnyHttpStatus()
                .SendAsync(
                    HttpMethod.Post,
                    new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"),
                    HttpCompletionOption.ResponseContentRead,
                    cancellationToken);
            var status = response.StatusCode;
            var body = await response.GetStringAsync();

            Log.Info(
                "Credential sign-in response. endpoint={Endpoint} status={StatusCode} contentLength={ContentLength}",
                AuthByCredentialsRoute,
                status,
                body?.Length ?? 0);

            // Anything outside 200–299, including 3xx, fails; e.g. 401 with
            // {"error":{"message":"Bad credentials"}} gives Failure(401, "Bad credentials").
            if (status is < 200 or >= 300)
            {
                return new CredentialAuthResult.Failure(
                    status,
                    SanitizeCredentialText(ExtractFailureMessage(status, body), submittedPassword));
            }

            // A 2xx reply with a blank body, or without a bearer token, fails with the status
            // kept; a body that is not valid JSON throws and ends as Failure(0, ...).
            var dto = string.IsNullOrWhiteSpace(body)
                ? null
                : JsonConvert.DeserializeObject<CredentialAuthResponse>(body);
            if (dto is null || string.IsNullOrWhiteSpace(dto.BearerToken))
            {
                return new CredentialAuthResult.Failure(
                    status,
                    "Sign-in response did not contain a bearer token.");
            }

            var (userId, jwtExpiry) = ReadJwtIdentity(dto.BearerToken);
            // A missing refresh token becomes an empty string, and the user id is Guid.Empty when
            // no claim parses.
            return new CredentialAuthResult.Success(
                dto.BearerToken,
                dto.RefreshToken ?? string.Empty,
                userId,
                ResolveBearerExpiry(dto.BearerExpiration, jwtExpiry));
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown rather than reported as a Failure.
            throw;
        }
        catch (Exception ex)
        {
            var message = SanitizeCredentialText(ex.Message, submittedPassword);
            Log.Error(
                "Credential sign-in request failed. endpoint={Endpoint} exception={ExceptionType} message={Message}",
                AuthByCredentialsRoute,
                ex.GetType().Name,
                message);
            // Status 0 means no usable HTTP result, such as a network error or an unparseable
            // success body.
            return new CredentialAuthResult.Failure(0, message);
        }
    }

    /// <summary>
    /// Tries message or error_message at the top level, then error.message, then code or
    /// error_code, then error.code; e.g. 500 with {"code":"E42"} gives "Sign-in failed with HTTP
    /// 500 (E42)." Non-object JSON and bodies with none of these keys give the fallback.
    /// </summary>
    private static string ExtractFailureMessage(int statusCode, string body)
    {
        var fallback = $"Sign-in failed with HTTP {statusCode}.";
        if (string.IsNullOrWhiteSpace(body))
        {
            return fallback;
        }

        try
        {
            if (JsonConvert.DeserializeObject<JToken>(body) is JObject obj)
            {
                var message =
                    ReadStringProperty(obj, "message", "error_message") ??
                    ReadNestedStringProperty(obj, "error", "message");
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return message;
                }

                var code =
                    ReadStringProperty(obj, "code", "error_code") ??
                    ReadNestedStringProperty(obj, "error", "code");
                if (!string.IsNullOrWhiteSpace(code))
                {
                    return $"Sign-in failed with HTTP {statusCode} ({code}).";
                }
            }
        }
        catch
        {
            // Non-JSON error body is reported as a generic status message.
        }

        return fallback;
    }

    private static string? ReadStringProperty(JObject obj, params string[] names)
    {
        foreach (var name in names)
        {
            // Names match case-insensitively and are tried in argument order; the first one
            // holding a non-blank string wins, so a numeric value such as {"code": 42} is skipped.
            var prop = obj.Properties().FirstOrDefault(candidate =>
                string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase));
            if (prop is not null && prop.Value.Type == JTokenType.String && !string.IsNullOrWhiteSpace(prop.Value.Value<string>()))
            {
                return prop.Value.Value<string>();
            }
        }

        return null;
    }

    private static string? ReadNestedStringProperty(JObject obj, string containerName, params string[] names)
    {
        // Only an object value under the container is searched; a plain string "error" yields
        // null.
        var nested = obj.Properties().FirstOrDefault(candidate =>
            string.Equals(candidate.Name, containerName, StringComparison.OrdinalIgnoreCase))?.Value as JObject;
        return nested is null ? null : ReadStringProperty(nested, names);
    }

    // Failure messages can echo the login body; the password itself must
    // never reach the dialog or the logs.
    private static string SanitizeCredentialText(string text, string submittedPassword)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // The exact ordinal password replacement runs before the general log-text sanitizer.
        var sanitized = text;
        if (!string.IsNullOrEmpty(submittedPassword))
        {
            sanitized = sanitized.Replace(submittedPassword, Redacted, StringComparison.Ordinal);
        }

        return ApiCoreHelper.SanitizeLogText(sanitized);
    }

    // Scan the bearer JWT body for the user id and its own expiry rather
    // than trusting server-side Expiration.
    private static readonly string[] UserIdClaimNames = ["UserId", "UserID", "idUser", "userid"];

    /// <summary>
    /// Returns Guid.Empty and null for a blank token, one with fewer than two dot-separated
    /// segments, or a payload that fails to decode or parse.
    /// </summary>
    private static (Guid UserId, DateTimeOffset? JwtExpiry) ReadJwtIdentity(string bearerToken)
    {
        if (string.IsNullOrWhiteSpace(bearerToken))
        {
            return (Guid.Empty, null);
        }

        var segments = bearerToken.Split('.');
        if (segments.Length < 2)
        {
            return (Guid.Empty, null);
        }

        try
        {
            // Converts the base64url payload to standard base64 and pads it to a multiple of four;
            // e.g. length 10 gets (4 - 2) % 4 = 2 '=' characters, and length 12 gets none.
            var payload = segments[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + ((4 - payload.Length % 4) % 4), '=');
            using var document = JsonDocument.Parse(Convert.FromBase64String(payload));
            var root = document.RootElement;

            var userId = Guid.Empty;
            // Claim names are tried in array order; the first string that parses as a Guid wins.
            foreach (var name in UserIdClaimNames)
            {
                if (root.TryGetProperty(name, out var idElement) &&
                    idElement.ValueKind == JsonValueKind.String &&
                    Guid.TryParse(idElement.GetString(), out var parsed))
                {
                    userId = parsed;
                    break;
                }
            }

            DateTimeOffset? jwtExpiry = null;
            // An integer exp is read as Unix seconds; a fractional value leaves the expiry null.
            if (root.TryGetProperty("exp", out var expElement) && expElement.TryGetInt64(out var exp))
            {
                jwtExpiry = DateTimeOffset.FromUnixTimeSeconds(exp);
            }

            return (userId, jwtExpiry);
        }
        catch
        {
            return (Guid.Empty, null);
        }
    }

    /// <summary>
    /// The JWT's own exp wins whenever present; otherwise the server value is converted to a UTC
    /// offset, or null when absent.
    /// </summary>
    private static DateTimeOffset? ResolveBearerExpiry(DateTime? serverExpiration, DateTimeOffset? jwtExpiry)
    {
        if (jwtExpiry.HasValue)
        {
            return jwtExpiry;
        }

        if (!serverExpiration.HasValue)
        {
            return null;
        }

        var bearerExpiry = serverExpiration.Value;
        // An Unspecified kind is treated as local time; e.g. on a machine at UTC+2, 12:00 becomes
        // 10:00 UTC.
        return bearerExpiry.Kind switch
        {
            DateTimeKind.Utc => new DateTimeOffset(bearerExpiry),
            DateTimeKind.Local => new DateTimeOffset(bearerExpiry).ToUniversalTime(),
            _ => new DateTimeOffset(DateTime.SpecifyKind(bearerExpiry, DateTimeKind.Local)).ToUniversalTime()
        };
    }

    /// <summary>
    /// Serialized by Newtonsoft under the lowercase names in the attributes; FireBaseDeviceToken is
    /// never set here, so it is sent as an empty string.
    /// </summary>
    internal sealed class CredentialAuthRequest
    {
        [JsonProperty("email")]
        public string Email { get; set; } = string.Empty;

        [JsonProperty("password")]
        public string Password { get; set; } = string.Empty;

        [JsonProperty("fireBaseDeviceToken")]
        public string FireBaseDeviceToken { get; set; } = string.Empty;

        // Keep the password out of any log line that formats this DTO.
        public override string ToString() =>
            $"CredentialAuthRequest {{ Email = {this.Email}, Password = {Redacted} }}";
    }

    /// <summary>
    /// Filled by Newtonsoft, whose default property matching ignores case, so JSON keys like
    /// bearerToken bind to these properties.
    /// </summary>
    private sealed class CredentialAuthResponse
    {
        public string? BearerToken { get; set; }

        public string? RefreshToken { get; set; }

        public DateTime? RefreshExpiration { get; set; }

        public DateTime? BearerExpiration { get; set; }
    }
}
