/*
 * Sends this app's calls to the ApiCore HTTP service using per-slot token sessions. It builds each
 * request against the slot's base URL and reads responses as JSON. The sessions sit in one
 * concurrent dictionary shared by every call, so SetSession or UpdateSession must run for a slot
 * before any request on that slot, or the request throws. Nearly every call goes through
 * CallJsonWithStatusAsync, which retries after a 401 or 403 once the token pair is extended.
 * Callers then turn the parsed JSON into DTOs and push the results into IAppConfig.
 * LoadAndStoreSettingsAsync runs global settings, then device settings (which also refreshes the
 * S3 endpoint), then external data profiles, and most failures are logged and returned as false,
 * null or an empty result.
 */
using System.Runtime;
using System.Linq;
using System.Text.Json;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Flurl.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using static QuataVik.Services.Thumbs;
using QuataVik.DTO.Propojka;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Settings;
using QuataVik.Services.Storage.Abstractions;
namespace QuataVik.Services.Api;

internal sealed class ApiCoreHelper : IApiCoreHelper
{
    private readonly IAppConfig _appConfig;
    private readonly IAppDiagnostics _appDiagnostics;
    private readonly IRegistryStore _registryStore;
    /// <summary>
    /// Optional resolver. When it is null, ResolveExternalProfilesEndpoint always picks the non-AWS
    /// profiles endpoint.
    /// </summary>
    private readonly IS3StorageProviderSelectionResolver? _storageProviderSelectionResolver;

    /// <summary>
    /// Sent as User-Agent on every request built here, including the bare token-extension call.
    /// </summary>
    private const string USER_AGENT =
        "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:80.0) Gecko/20100101 Firefox/80.0";

    /// <summary>
    /// Header that carries the session user id. It is added only on requests whose final URL is
    /// loopback.
    /// </summary>
    private const string LocalUserIdHeader = "idTorterexUser";
    /// <summary>
    /// Registry key under which the Daemon and S3 token pairs, and the blanked S3 user id, are
    /// written.
    /// </summary>
    private const string RegistryPath = @"Software\Torterex\Propojka";

    /// <summary>
    /// One client shared by all slots. Credentials are attached per request, so the client itself
    /// holds no session state.
    /// </summary>
    private readonly IFlurlClient _torterexClient;
    /// <summary>
    /// One immutable Session per slot. Updates replace the whole record, so a reader sees either
    /// the old token pair or the new one, never a mix.
    /// </summary>
    private readonly ConcurrentDictionary<SessionSlot, Session> _sessions = new();

    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    /// <summary>
    /// Each key is masked by SanitizeLogText, case-insensitively, both as a JSON string property
    /// and as a key=value pair.
    /// </summary>
    private static readonly string[] SensitiveLogKeys = new[] { "bt", "rt", "bearerToken", "refreshToken", "accessKey", "secretKey", "password", "pswd" };
    /// <summary>
    /// Outcome of one call: parsed body (null when the body is blank), final status code, absolute
    /// request URL and body length in characters.
    /// </summary>
    private sealed record ApiCallResult(object? Data, int StatusCode, string Url, int ContentLength);

    /// <summary>
    /// Snapshot of one slot's credentials. IsRegistryBacked decides whether tokens renewed by
    /// TryExtendBearerAsync are also written to the registry.
    /// </summary>
    private record Session(
        Guid IdUser,
        string ApiUrl,
        string BearerToken,
        string RefreshToken,
        bool IsRegistryBacked
    );

    /// <summary>
    /// Wraps an HttpClient that uses the platform's default certificate validation in a Flurl client.
    /// </summary>
    public ApiCoreHelper(
        IAppConfig appConfig,
        IAppDiagnostics appDiagnostics,
        IRegistryStore registryStore,
        IHttpClientProvider httpClientProvider,
        IS3StorageProviderSelectionResolver? storageProviderSelectionResolver = null)
    {
        _appConfig = appConfig;
        _appDiagnostics = appDiagnostics;
        _registryStore = registryStore;
        _storageProviderSelectionResolver = storageProviderSelectionResolver;
        _torterexClient = new FlurlClient(new HttpClient());
    }

    /// <summary>
    /// Builds a fresh request on the Daemon slot on every read and throws InvalidOperationException
    /// when Daemon has no session.
    /// </summary>
    public Flurl.Http.IFlurlRequest TorterexApiRequest => CreateTorterexApiRequest();

    public void SetSession(Guid idUser, string bearerToken, string refreshToken, string apiUrl, bool isRegistryBackedSession = false)
    {
        // Shortcut that always targets the Daemon slot.
        SetSession(SessionSlot.Daemon, idUser, bearerToken, refreshToken, apiUrl, isRegistryBackedSession);
    }

    public void SetSession(SessionSlot slot, Guid idUser, string bearerToken, string refreshToken, string apiUrl, bool isRegistryBackedSession = false)
    {
        string normalizedApiUrl = (apiUrl ?? string.Empty).TrimEnd('/');
        // Replaces any existing session for the slot. Null tokens are stored as empty strings, and
        // TryExtendBearerAsync then declines to refresh that session.
        _sessions[slot] = new Session(
            IdUser: idUser,
            ApiUrl: normalizedApiUrl,
            BearerToken: bearerToken ?? string.Empty,
            RefreshToken: refreshToken ?? string.Empty,
            IsRegistryBacked: isRegistryBackedSession);
    }

    /// <summary>
    /// Same effect as SetSession with the arguments in another order. TryExtendBearerAsync uses it
    /// to swap in new tokens while keeping the user id, URL and registry flag.
    /// </summary>
    public void UpdateSession(SessionSlot slot, Guid idUser, string apiUrl, string token, string refresh, bool isRegistryBackedSession)
    {
        string normalizedApiUrl = (apiUrl ?? string.Empty).TrimEnd('/');
        _sessions[slot] = new Session(
            IdUser: idUser,
            ApiUrl: normalizedApiUrl,
            BearerToken: token ?? string.Empty,
            RefreshToken: refresh ?? string.Empty,
            IsRegistryBacked: isRegistryBackedSession);
    }

    public IFlurlRequest CreateTorterexApiRequest(string? url = null)
    {
        // Shortcut that always targets the Daemon slot.
        return CreateTorterexApiRequest(SessionSlot.Daemon, url);
    }

    public IFlurlRequest CreateTorterexApiRequest(SessionSlot slot, string? url = null)
    {
        // An unconfigured slot is an error here rather than an unauthenticated request.
        if (!TryGetSession(slot, out Session? session))
        {
            throw new InvalidOperationException($"ApiCore session slot '{slot}' is not configured.");
        }

        // TryGetSession returned true, so session is non-null at this point.
        string requestUrl = BuildRequestUrl(session!.ApiUrl, url);

        // AllowAnyHttpStatus makes non-2xx replies come back as responses instead of exceptions.
        // The retry loop in CallJsonWithStatusAsync depends on this to see 401 and 403.
        IFlurlRequest request = _torterexClient.Request(requestUrl)
            .WithHeader("User-Agent", USER_AGENT)
            .AllowAnyHttpStatus();

        // The check uses the final URL. An absolute url argument pointing at localhost therefore
        // takes the loopback branch even when the session base URL is remote.
        if (IsLoopbackApiUrl(requestUrl))
        {
            return ApplyLocalDebugCredentials(request, session);
        }

        // Every non-loopback host gets the slot's current bearer token.
        return request.WithOAuthBearerToken(session.BearerToken);
    }

    private static bool IsLoopbackApiUrl(string? url)
    {
        // Relative or unparsable URLs fail TryCreate with UriKind.Absolute and count as not
        // loopback.
        return Uri.TryCreate(url, UriKind.Absolute, out Uri? uri)
               && (uri.IsLoopback || string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase));
    }

    private static IFlurlRequest ApplyLocalDebugCredentials(IFlurlRequest request, Session session)
    {
        // This is only applied for actual loopback API URLs. The actual remote
        // credentials remain the bearer token and API URL pair unchanged.
        request.WithBasicAuth(string.Empty, string.Empty);
        // An empty user id leaves the header off; no bearer token is added on this path.
        if (session.IdUser != Guid.Empty)
        {
            request.WithHeader(LocalUserIdHeader, session.IdUser.ToString());
        }

        return request;
    }

    internal static string BuildRequestUrl(string? apiBaseUrl, string? url)
    {
        // A blank path means the base URL itself. It is returned untrimmed, as it was stored.
        if (string.IsNullOrWhiteSpace(url))
        {
            if (string.IsNullOrWhiteSpace(apiBaseUrl))
            {
                throw new InvalidOperationException("ApiCore base URL is not configured.");
            }

            return apiBaseUrl;
        }

        // Absolute http or https URLs skip the base entirely and keep their query strings.
        if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
            url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
        {
            return url;
        }

        if (string.IsNullOrWhiteSpace(apiBaseUrl))
        {
            throw new InvalidOperationException("ApiCore base URL is not configured.");
        }

        string normalizedBaseUrl = apiBaseUrl.TrimEnd('/');
        // Decides whether an "/api" prefix on the path would duplicate the base's own suffix.
        bool baseUrlHasApiSuffix = normalizedBaseUrl.EndsWith("/api", StringComparison.OrdinalIgnoreCase);
        string trimmedUrl = url.Trim();

        if (trimmedUrl.StartsWith("/api", StringComparison.OrdinalIgnoreCase))
        {
            if (baseUrlHasApiSuffix)
            {
                // "/api/Devices/X" drops five characters to give "Devices/X". Any other "/api..."
                // form drops four plus leading slashes, so "/apix" gives "x" and a bare "/api"
                // gives an empty string.
                string apiRelative = trimmedUrl.StartsWith("/api/", StringComparison.OrdinalIgnoreCase)
                    ? trimmedUrl.Substring(5)
                    : trimmedUrl.Substring(4).TrimStart('/');

                if (!string.IsNullOrWhiteSpace(apiRelative))
                {
                    return normalizedBaseUrl + "/" + apiRelative;
                }

                // A path that is just "/api" against a base ending in "/api" resolves to the base
                // itself.
                return normalizedBaseUrl;
            }

            return normalizedBaseUrl + trimmedUrl;
        }

        // Leading slashes are removed so exactly one separator sits between base and path.
        string relativePath = trimmedUrl.TrimStart('/');
        if (baseUrlHasApiSuffix)
        {
            return normalizedBaseUrl + "/" + relativePath;
        }

        return normalizedBaseUrl + "/api/" + relativePath;
    }

    private bool TryGetSession(SessionSlot slot, out Session? session)
    {
        // Returns true only for slots that hold a non-null session.
        if (_sessions.TryGetValue(slot, out Session? resolvedSession) && resolvedSession is not null)
        {
            session = resolvedSession;
            return true;
        }

        session = null;
        return false;
    }

    /// <summary>
    /// Registry value names per slot. Ephemeral and any other slot map to null, so their tokens are
    /// never written to the registry.
    /// </summary>
    private static (string BearerToken, string RefreshToken)? GetRegistryTokenKeys(SessionSlot slot)
    {
        return slot switch
        {
            SessionSlot.Daemon => ("BearerToken", "RefreshToken"),
            SessionSlot.S3 => ("S3_BearerToken", "S3_RefreshToken"),
            _ => null,
        };
    }

    private void ForgetRejectedS3Session()
    {
        // Once removed from memory, every later call on the S3 slot throws "not configured" until
        // a new S3 session is set.
        _sessions.TryRemove(SessionSlot.S3, out _);

        (string BearerToken, string RefreshToken)? keys = GetRegistryTokenKeys(SessionSlot.S3);
        // The mapping always yields keys for S3, so this branch runs and blanks the user id and
        // both tokens rather than deleting the values.
        if (keys is var (bearerKey, refreshKey))
        {
            _registryStore.Set(RegistryPath, "S3_idUser", string.Empty);
            _registryStore.Set(RegistryPath, bearerKey, string.Empty);
            _registryStore.Set(RegistryPath, refreshKey, string.Empty);
        }

        Log.Warn("S3 session was rejected by ApiCore (401). Cleared the persisted S3 slot so the next session bootstrap re-mints the API-account token.");
    }

    /// <summary>
    /// Only these two slots have registry names in GetRegistryTokenKeys, and the two checks are
    /// used together.
    /// </summary>
    private static bool IsSessionSlotPersistable(SessionSlot slot)
    {
        return slot == SessionSlot.Daemon || slot == SessionSlot.S3;
    }

    /// <summary>
    /// Derives a short label for logs. "Devices/GetPropojkaDeviceProfile?idDevice=abc" gives
    /// "GetPropojkaDeviceProfile"; "Propojka" gives "Propojka"; blank input or "/" gives "ApiCall".
    /// </summary>
    private static string ResolveOperationName(string relativeUrl)
    {
        if (string.IsNullOrWhiteSpace(relativeUrl))
        {
            return "ApiCall";
        }

        string normalized = relativeUrl.Trim();
        // The query string is cut first so parameter values never reach the label.
        int queryIndex = normalized.IndexOf('?');
        if (queryIndex >= 0)
        {
            normalized = normalized.Substring(0, queryIndex);
        }

        normalized = normalized.Trim('/');
        if (string.IsNullOrWhiteSpace(normalized))
        {
            return "ApiCall";
        }

        int lastSlashIndex = normalized.LastIndexOf('/');
        if (lastSlashIndex >= 0 && lastSlashIndex < normalized.Length - 1)
        {
            return normalized[(lastSlashIndex + 1)..];
        }

        return normalized;
    }

    public async Task<object?> CallJsonAsync(
        HttpMethod method,
        string relativeUrl,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default)
    {
        // Uses Ephemeral if it is configured, otherwise Daemon, otherwise Daemon as requested.
        SessionSlot slot = ResolveBootstrapSlot(SessionSlot.Daemon);
        ApiCallResult result = await CallJsonWithStatusAsync(method, relativeUrl, slot, payload, cancellationToken);
        // Only the parsed body is returned. The status code is dropped, so an error body comes
        // back to the caller like normal data.
        return result.Data;
    }

    public async Task<object?> CallJsonAsync(
        HttpMethod method,
        string relativeUrl,
        SessionSlot slot,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default)
    {
        // The explicit slot is used as given, without ResolveBootstrapSlot.
        ApiCallResult result = await CallJsonWithStatusAsync(method, relativeUrl, slot, payload, cancellationToken);
        return result.Data;
    }

    public async Task<ExternalDataRequestPostResult> PostExternalDataRequestAsync(
        ExternalDataRequestModel payload,
        CancellationToken cancellationToken = default)
    {
        // Always uses the S3 slot directly, so it throws when S3 has no session.
        ApiCallResult result = await CallJsonWithStatusAsync(
            HttpMethod.Post,
            "Propojka/InsertExternalDataRequest",
            SessionSlot.S3,
            payload,
            cancellationToken);

        // Any result that is not a JToken, such as a top-level primitive, reaches FromResponse as
        // a null body alongside the status code.
        JToken? body = result.Data as JToken;
        return ExternalDataRequestPostResult.FromResponse(result.StatusCode, body);
    }

    public async Task<PairingDryRunResponseDto?> DryRunPairingAsync(
        PairingDryRunRequestDto request,
        CancellationToken cancellationToken = default)
    {
        // A blank body yields null. Deserialization failures are logged and rethrown by the slot
        // overload of CallJsonAsync<T>.
        return await CallJsonAsync<PairingDryRunResponseDto>(
            HttpMethod.Post,
            "Devices/DryRunPropojkaPairing",
            SessionSlot.S3,
            request,
            cancellationToken: cancellationToken);
    }

    public async Task<IReadOnlyList<PropojkaDeviceProfileDto>> GetPropojkaDeviceProfilesAsync(
        Guid idDevice,
        CancellationToken cancellationToken = default)
    {
        // An empty device id returns an empty list without any network call.
        if (idDevice == Guid.Empty)
        {
            return Array.Empty<PropojkaDeviceProfileDto>();
        }

        try
        {
            // Goes out on Ephemeral or Daemon when either is set, not necessarily on Daemon.
            ApiCallResult result = await CallJsonWithStatusAsync(
                HttpMethod.Get,
                $"Devices/GetPropojkaDeviceProfiles?idDevice={idDevice}",
                ResolveBootstrapSlot(SessionSlot.Daemon),
                null,
                cancellationToken).ConfigureAwait(false);
            if (result.Data is null)
            {
                Log.Warn("Device profile list returned no data. status={Status} url={Url} device={DeviceId}", result.StatusCode, result.Url, idDevice);
                return Array.Empty<PropojkaDeviceProfileDto>();
            }

            // Data is normally a JToken. ToString turns it back into JSON text, which is then
            // parsed again into the DTO list.
            string? raw = result.Data is string str ? str : result.Data.ToString();
            // A body that is not a JSON array makes DeserializeObject throw, and the catch turns
            // that into an empty list.
            return JsonConvert.DeserializeObject<List<PropojkaDeviceProfileDto>>(raw!)
                   ?? new List<PropojkaDeviceProfileDto>();
        }
        catch (Exception ex)
        {
            // Every failure, including cancellation, is logged and reported as an empty list, so
            // callers cannot tell failure from "no profiles".
            await LogApiExceptionAsync("GetPropojkaDeviceProfiles", ex);
            return Array.Empty<PropojkaDeviceProfileDto>();
        }
    }

    public async Task<PropojkaDeviceProfileDto?> GetPropojkaDeviceProfileAsync(
        Guid idDevice,
        CancellationToken cancellationToken = default)
    {
        // An empty device id returns null without a network call.
        if (idDevice == Guid.Empty)
        {
            return null;
        }

        try
        {
            ApiCallResult result = await CallJsonWithStatusAsync(
                HttpMethod.Get,
                $"Devices/GetPropojkaDeviceProfile?idDevice={idDevice}",
                ResolveBootstrapSlot(SessionSlot.Daemon),
                null,
                cancellationToken).ConfigureAwait(false);

            if (result.Data is null)
            {
                Log.Warn("Device profile fetch returned no data. status={Status} url={Url} device={DeviceId}", result.StatusCode, result.Url, idDevice);
                return null;
            }

            string? raw = result.Data is string str ? str : result.Data.ToString();
            // The body is parsed into a single profile. A non-object body throws and ends up as
            // null through the catch.
            return JsonConvert.DeserializeObject<PropojkaDeviceProfileDto>(raw!);
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("GetPropojkaDeviceProfile", ex);
            return null;
        }
    }

    public async Task<bool> EnsureStorageEndpointsAsync(CancellationToken cancellationToken = default)
    {
        // Device:Id wins whenever it is non-null. Local:DeviceId is read only when Device:Id is
        // null, so an unparsable Device:Id returns false without trying the fallback.
        if (!Guid.TryParse(_appConfig.Get<string>("Device:Id") ?? _appConfig.Get<string>("Local:DeviceId"), out Guid deviceId)
            || deviceId == Guid.Empty)
        {
            Log.Warn("Cannot fetch the S3 host: no device id is stored on this machine yet.");
            return false;
        }

        try
        {
            // The S3 host is deployment-wide: pick the profile that actually
            // carries it instead of the first profile.
            IReadOnlyList<PropojkaDeviceProfileDto> profiles =
                await GetPropojkaDeviceProfilesAsync(deviceId, cancellationToken).ConfigureAwait(false);

            // Takes the first profile whose StorageEndpoint is non-blank, wherever it sits in the
            // list.
            PropojkaDeviceProfileDto? profileDto =
                profiles.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.StorageEndpoint));

            // Reached when the list is empty, when no profile carries an endpoint, or when the
            // list call failed and returned empty.
            if (profileDto is null)
            {
                // Fall back to the single-profile fetch on the S3 slot.
                profileDto = await FetchProfileAsync(deviceId, SessionSlot.S3, "s3-slot", cancellationToken)
                    .ConfigureAwait(false);
            }

            // The count only affects logging; the chosen profile is the same either way.
            if (profiles.Count > 1)
            {
                Log.Info("Device {DeviceId} owns {Count} profiles; the S3 host is deployment-wide and was taken from one of them.",
                    deviceId, profiles.Count);
            }

            if (profileDto is null)
            {
                Log.Warn("ApiCore has no external-data profile for device {DeviceId} under this company, so the S3 host stays as it was last cached. ApiCore={ApiCoreUrl}",
                    deviceId, _appConfig.Get<string>("ApiCore:Url") ?? "<unset>");
                // With no profile, the result reflects whatever endpoint an earlier run cached.
                return HasEndpoint(StorageProviderKind.AwsS3);
            }

            // The previous endpoint is read before Cache runs, so the log can show both old and
            // new values.
            string? previous = S3EndpointResolver.Resolve(_appConfig, StorageProviderKind.AwsS3);
            // Cache is called even when StorageEndpoint is blank. The blank-endpoint check below
            // then reports whatever the resolver resolves afterwards.
            S3EndpointResolver.Cache(_appConfig, profileDto.StorageEndpoint, profileDto.StorageEndpointLegacy);

            if (string.IsNullOrWhiteSpace(profileDto.StorageEndpoint))
            {
                Log.Warn("ApiCore profile carried no StorageEndpoint, so the S3 host is unknown on this machine. ApiCore={ApiCoreUrl} Keeping={Previous}",
                    _appConfig.Get<string>("ApiCore:Url") ?? "<unset>", previous ?? "<none>");
                return HasEndpoint(StorageProviderKind.AwsS3);
            }

            Log.Info("S3 host taken from ApiCore. Endpoint={Endpoint} Legacy={Legacy} Previous={Previous}",
                profileDto.StorageEndpoint,
                profileDto.StorageEndpointLegacy ?? "<none>",
                previous ?? "<none>");
            // A non-blank endpoint from ApiCore counts as success regardless of the legacy value.
            return true;
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("GetPropojkaDeviceProfile(endpoints)", ex);
            // Keep whatever the previous successful fetch stored.
            return HasEndpoint(StorageProviderKind.AwsS3);
        }
    }

    /// <summary>
    /// True when the resolver currently yields a non-blank endpoint for the given provider kind.
    /// </summary>
    private bool HasEndpoint(StorageProviderKind kind) =>
        !string.IsNullOrWhiteSpace(S3EndpointResolver.Resolve(_appConfig, kind));

    /// <summary>
    /// The label appears only in logs. Because the slot goes through ResolveBootstrapSlot, an S3
    /// request goes out on Ephemeral or Daemon whenever either is configured.
    /// </summary>
    private async Task<PropojkaDeviceProfileDto?> FetchProfileAsync(
        Guid idDevice, SessionSlot slot, string label, CancellationToken cancellationToken)
    {
        try
        {
            ApiCallResult result = await CallJsonWithStatusAsync(
                HttpMethod.Get,
                $"Devices/GetPropojkaDeviceProfile?idDevice={idDevice}",
                ResolveBootstrapSlot(slot),
                null,
                cancellationToken).ConfigureAwait(false);

            if (result.Data is null)
            {
                Log.Warn("Device profile fetch ({Label}) returned no data. status={Status} url={Url} slot={Slot}", label, result.StatusCode, result.Url, slot);
                return null;
            }

            string? raw = result.Data is string str ? str : result.Data.ToString();
            return JsonConvert.DeserializeObject<PropojkaDeviceProfileDto>(raw!);
        }
        catch (Exception ex)
        {
            // Any failure is logged under a label-specific operation name and turned into null.
            await LogApiExceptionAsync("GetPropojkaDeviceProfile(" + label + ")", ex);
            return null;
        }
    }

    public async Task<PropojkaDeviceProfileDto?> GetPropojkaProfileAsync(
        Guid idExternalDataProfile,
        CancellationToken cancellationToken = default)
    {
        // An empty profile id returns null without a network call.
        if (idExternalDataProfile == Guid.Empty)
        {
            return null;
        }

        try
        {
            // Sends the profile id as the idEquipment query parameter to the same endpoint that
            // the device lookups use with idDevice.
            ApiCallResult result = await CallJsonWithStatusAsync(
                HttpMethod.Get,
                $"Devices/GetPropojkaDeviceProfile?idEquipment={idExternalDataProfile}",
                ResolveBootstrapSlot(SessionSlot.Daemon),
                null,
                cancellationToken).ConfigureAwait(false);

            if (result.Data is null)
            {
                Log.Warn("Profile fetch by profile id returned no data. status={Status} url={Url} profile={ProfileId}", result.StatusCode, result.Url, idExternalDataProfile);
                return null;
            }

            string? raw = result.Data is string str ? str : result.Data.ToString();
            return JsonConvert.DeserializeObject<PropojkaDeviceProfileDto>(raw!);
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("GetPropojkaProfile", ex);
            return null;
        }
    }

    public async Task<bool> SavePropojkaDeviceProfileAsync(
        PropojkaDeviceProfileDto profile,
        CancellationToken cancellationToken = default)
    {
        // A profile without a device id is rejected locally and never sent.
        if (profile.IdDevice == Guid.Empty)
        {
            return false;
        }

        try
        {
            // Always uses the S3 slot directly, without ResolveBootstrapSlot.
            ApiCallResult result = await CallJsonWithStatusAsync(
                HttpMethod.Post,
                "Devices/SavePropojkaDeviceProfile",
                SessionSlot.S3,
                profile,
                cancellationToken);
            // Success means a 2xx status; the response body is ignored.
            return result.StatusCode >= 200 && result.StatusCode < 300;
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("SavePropojkaDeviceProfile", ex);
            return false;
        }
    }

    /// <summary>
    /// Core send loop: builds the request, sends it, and on 401 or 403 tries a token extension
    /// before resending. It then parses the final response body.
    /// </summary>
    private async Task<ApiCallResult> CallJsonWithStatusAsync(
        HttpMethod method,
        string relativeUrl,
        SessionSlot slot,
        object? payload = null,
        CancellationToken cancellationToken = default)
    {
        // The attempt counter caps the loop at three sends, so at most two token extensions happen
        // per call.
        int attempt = 0;
        string requestUrl = relativeUrl;
        IFlurlResponse resp;

        while (true)
        {
            attempt++;
            // The session is looked up again on every pass, so a slot removed between passes
            // raises here.
            if (!TryGetSession(slot, out Session? session))
            {
                throw new InvalidOperationException($"ApiCore session slot '{slot}' is not configured for call '{relativeUrl}'.");
            }

            // CreateTorterexApiRequest reads the slot again, so a resend after a successful
            // extension carries the new bearer token.
            IFlurlRequest request = CreateTorterexApiRequest(slot, relativeUrl)
                .WithHeader("Accept", "application/json, text/plain;q=0.9, */*;q=0.8");

            // Keeps the absolute URL of the last attempt for result logging.
            requestUrl = request.Url.ToString();
            // A body is sent only when a payload exists and the method is neither GET nor HEAD. A
            // payload passed with GET is silently dropped.
            if (payload is not null && method != HttpMethod.Get && method != HttpMethod.Head)
            {
                resp = await request.SendJsonAsync(method, payload, HttpCompletionOption.ResponseContentRead, cancellationToken: cancellationToken);
            }
            else
            {
                resp = await request.SendAsync(method, cancellationToken: cancellationToken);
            }

            // Example: attempt 1 gets 401 and the extension succeeds, then after a one-second wait
            // attempt 2 gets 401 and extends again. Attempt 3's response is returned whatever it
            // is. If an extension fails, the loop stops with the 401 or 403 response.
            if ((resp.StatusCode == 401 || resp.StatusCode == 403) && attempt < 3)
            {
                string operationName = ResolveOperationName(relativeUrl);
                if (await TryExtendBearerAsync(slot, session!, operationName, cancellationToken))
                {
                    // Cancellation during this wait throws, so the call ends without a further
                    // send.
                    await Task.Delay(1000, cancellationToken);
                    continue;
                }
            }

            break;
        }

        // Only the final response's body is read. Bodies of earlier rejected attempts are never
        // parsed.
        string? responseString = await resp.GetStringAsync();
        // A blank body gives null data. Non-JSON text makes DeserializeObject throw to the caller.
        object? data = string.IsNullOrWhiteSpace(responseString)
            ? null
            : JsonConvert.DeserializeObject(responseString);

        // Length is in characters of the decoded string, not bytes; zero when the body is null.
        return new ApiCallResult(data, resp.StatusCode, requestUrl, responseString?.Length ?? 0);
    }

    public async Task<T?> CallJsonAsync<T>(
        HttpMethod method,
        string relativeUrl,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default)
    {
        // The caller's slot choice is limited to Ephemeral, then Daemon, then Daemon.
        SessionSlot slot = ResolveBootstrapSlot(SessionSlot.Daemon);
        object? result = await CallJsonAsync(method, relativeUrl, slot, payload, idUser, cancellationToken);

        if (result is null)
            return default;

        // A direct type match covers JObject or JToken targets and top-level primitives that
        // already have type T.
        if (result is T typed)
            return typed;

        // JSON objects and arrays arrive as JToken and convert without going back to text.
        if (result is JToken token)
            return token.ToObject<T>();

        // Primitives are converted through their text, so a long 5 becomes "5" and then the target
        // type. Unlike the slot overload, errors here propagate without the extra diagnostic log.
        return JsonConvert.DeserializeObject<T>(result.ToString()!)!;
    }

    public async Task<T?> CallJsonAsync<T>(
        HttpMethod method,
        string relativeUrl,
        SessionSlot slot,
        object? payload = null,
        Guid? idUser = null,
        CancellationToken cancellationToken = default)
    {
        ApiCallResult call = await CallJsonWithStatusAsync(method, relativeUrl, slot, payload, cancellationToken);
        object? result = call.Data;

        if (result is null)
            return default;

        // When T is JToken, JObject or a matching primitive, the parsed value is returned as is.
        if (result is T typed)
            return typed;

        try
        {
            if (result is JToken token)
            {
                // The bool check comes before ToObject so wrapper bodies such as {"success":true}
                // map to true instead of failing to convert.
                if (typeof(T) == typeof(bool) && TryExtractBoolean(token, out bool coercedBool, out string source))
                {
                    Log.Debug(
                        "CallJsonAsync<{TargetType}> coerced boolean from JSON token. url={Url} status={StatusCode} tokenType={TokenType} source={Source}",
                        typeof(T).Name,
                        SanitizeUrlForLog(call.Url),
                        call.StatusCode,
                        token.Type,
                        source);
                    // Boxing through object is needed to turn the known bool into the generic T.
                    return (T)(object)coercedBool;
                }

                return token.ToObject<T>();
            }

            // Handles non-JToken primitives by reparsing their text as T.
            return JsonConvert.DeserializeObject<T>(result.ToString()!)!;
        }
        catch (Exception ex)
        {
            // Collects type information for the log only. The response values themselves appear
            // only as the trimmed shape from DescribeDataForLog.
            string resultTypeName = result.GetType().FullName
                ?? result.GetType().Name
                ?? "Unknown";
            string tokenType = result is JToken jt
                ? jt.Type.ToString()
                : "n/a";

            Log.Error(
                ex,
                "CallJsonAsync<{TargetType}> failed to deserialize response. url={Url} status={StatusCode} resultType={ResultType} tokenType={TokenType} contentLength={ContentLength} responseShape={ResponseShape}",
                typeof(T).Name,
                SanitizeUrlForLog(call.Url),
                call.StatusCode,
                resultTypeName,
                tokenType,
                call.ContentLength,
                DescribeDataForLog(call.Data));
            // The original exception is rethrown with its stack trace after logging.
            throw;
        }
    }

    /// <summary>
    /// Reads a bool from a bare token or from a known property of a JSON object. The source string
    /// records which path matched, such as "$" or "$.success".
    /// </summary>
    private static bool TryExtractBoolean(JToken token, out bool value, out string source)
    {
        value = false;
        source = string.Empty;

        // A bare true, 0/1 or "true"/"false" token wins before any property lookup.
        if (TryConvertTokenToBoolean(token, out value))
        {
            source = "$";
            return true;
        }

        if (token is not JObject obj)
        {
            return false;
        }

        // Hints are tried in this order and the first convertible one wins. For
        // {"data":true,"success":false} the result is false from "$.success".
        string[] booleanPayloadHints = new[] { "success", "result", "isSuccess", "ok", "value", "data" };
        for (int i = 0; i < booleanPayloadHints.Length; i++)
        {
            string candidate = booleanPayloadHints[i];
            // Names match case-insensitively, and the reported source uses the property's actual
            // spelling.
            JProperty? prop = obj.Properties().FirstOrDefault(
                p => string.Equals(p.Name, candidate, StringComparison.OrdinalIgnoreCase));
            if (prop == null)
            {
                continue;
            }

            // A hint whose value does not convert, such as "ok":"yes", is skipped and the next
            // hint is tried.
            if (TryConvertTokenToBoolean(prop.Value, out value))
            {
                source = "$." + prop.Name;
                return true;
            }
        }

        return false;
    }

    private static bool TryConvertTokenToBoolean(JToken token, out bool value)
    {
        value = false;

        switch (token.Type)
        {
            case JTokenType.Boolean:
                value = token.Value<bool>();
                return true;
            // Integers convert only when they are exactly 0 or 1; 2 or -1 return false.
            case JTokenType.Integer:
                {
                    long numeric = token.Value<long>();
                    if (numeric is 0 or 1)
                    {
                        value = numeric == 1;
                        return true;
                    }

                    return false;
                }
            case JTokenType.String:
                {
                    // bool.TryParse accepts "true" or "False" in any case, but rejects "1", "yes"
                    // and surrounding text.
                    return bool.TryParse(token.Value<string>(), out value);
                }
            // Floats, nulls, objects and arrays never convert.
            default:
                return false;
        }
    }

    /// <summary>
    /// Builds a short shape summary for error logs. Objects list at most 12 property names and no
    /// values; arrays give only their count.
    /// </summary>
    private static string DescribeDataForLog(object? data)
    {
        if (data is null)
        {
            return "<null>";
        }

        if (data is JObject obj)
        {
            string keys = string.Join(",", obj.Properties().Select(p => p.Name).Take(12));
            return string.IsNullOrWhiteSpace(keys) ? "object(keys=none)" : $"object(keys={keys})";
        }

        if (data is JArray array)
        {
            return $"array(count={array.Count})";
        }

        if (data is JToken token)
        {
            // Other tokens, and below any other object, show a one-line preview capped at 128
            // characters.
            return $"token(type={token.Type}, preview={SanitizeForLog(token.ToString(Formatting.None), 128)})";
        }

        return $"type={data.GetType().Name}, preview={SanitizeForLog(data.ToString()!, 128)}";
    }

    /// <summary>
    /// Line breaks are replaced by spaces so each log entry stays on one line. A 200-character
    /// value becomes its first 128 characters plus "...".
    /// </summary>
    private static string SanitizeForLog(string value, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        string collapsed = value.Replace('\r', ' ').Replace('\n', ' ');
        if (collapsed.Length <= maxLength)
        {
            return collapsed;
        }

        return collapsed[..maxLength] + "...";
    }

    /// <summary>
    /// Removes the query and fragment. ".../GetPropojkaDeviceProfile?idDevice=abc" becomes
    /// ".../GetPropojkaDeviceProfile".
    /// </summary>
    private static string SanitizeUrlForLog(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return string.Empty;
        }

        int splitAt = url.IndexOfAny(['?', '#']);
        if (splitAt < 0)
        {
            return url;
        }

        return url[..splitAt];
    }

    /// <summary>
    /// Exchanges the slot's token pair for a new one. It updates the in-memory session and, for
    /// registry-backed Daemon or S3 sessions, the registry too. It returns true only when the retry
    /// loop should resend.
    /// </summary>
    private async Task<bool> TryExtendBearerAsync(SessionSlot slot, Session session, string operationName, CancellationToken cancellationToken)
    {
        // Both tokens must be present; sessions created with null tokens never refresh.
        if (string.IsNullOrWhiteSpace(session.BearerToken) || string.IsNullOrWhiteSpace(session.RefreshToken))
        {
            return false;
        }

        try
        {
            // The property names bt and rt are in SensitiveLogKeys, so an echoed request body
            // logged on error has them masked.
            var request = new
            {
                bt = session.BearerToken,
                rt = session.RefreshToken,
                v = string.Empty,
                hc = string.Empty
            };

            // Goes through the same URL rules, so a base without "/api" gets
            // "/api/Propojka/Auth/Extend".
            string url = BuildRequestUrl(session.ApiUrl, "Propojka/Auth/Extend");
            // Sent on the bare client, not through CreateTorterexApiRequest. No bearer or loopback
            // headers are added, and the token pair travels only in the JSON body.
            IFlurlResponse resp = await _torterexClient
                .Request(url)
                .WithHeader("User-Agent", USER_AGENT)
                .AllowAnyHttpStatus()
                .WithHeader("Accept", "application/json, text/plain;q=0.9, */*;q=0.8")
                .AllowAnyHttpStatus()
                .PostJsonAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);

            // The body is read before the status is checked, so an empty error body is reported as
            // "empty response".
            string responseBody = await resp.GetStringAsync();
            if (string.IsNullOrWhiteSpace(responseBody))
            {
                Log.Debug("Auth/Extend returned empty response.");
                return false;
            }

            AuthExtendResponse? extendResponse = JsonConvert.DeserializeObject<AuthExtendResponse>(responseBody);
            // Only status 200 with a parseable body counts; 201 or 204 are treated as failures.
            if (extendResponse == null || resp.StatusCode != 200)
            {
                Log.Debug("Auth/Extend returned invalid response during operation {OperationName} for slot {Slot}.", operationName, slot);
                return false;
            }

            // A blank field in the reply keeps the old value, so a reply carrying only a new
            // bearer token keeps the current refresh token.
            string accessToken = string.IsNullOrWhiteSpace(extendResponse.BearerToken)
                ? session.BearerToken
                : extendResponse.BearerToken;
            string refreshToken = string.IsNullOrWhiteSpace(extendResponse.RefreshToken)
                ? session.RefreshToken
                : extendResponse.RefreshToken;

            // Memory is updated before the registry, so the retry pass uses the new token even if
            // the registry write throws.
            UpdateSession(
                slot,
                session.IdUser,
                session.ApiUrl,
                accessToken,
                refreshToken,
                session.IsRegistryBacked);

            // Ephemeral sessions and sessions not marked registry-backed stay in memory only.
            if (session.IsRegistryBacked && IsSessionSlotPersistable(slot))
            {
                (string BearerToken, string RefreshToken)? registryKeys = GetRegistryTokenKeys(slot);
                if (registryKeys is var (bearerTokenKey, refreshTokenKey))
                {
                    _registryStore.Set(RegistryPath, bearerTokenKey, accessToken);
                    _registryStore.Set(RegistryPath, refreshTokenKey, refreshToken);
                }
            }

            Log.Info(
                "Bearer token extended for user {UserId}. slot={Slot} operation={OperationName}",
                session.IdUser,
                slot,
                operationName);

            return true;
        }
        catch (Exception ex)
        {
            // Any exception, including a malformed reply or cancellation, is logged and returns
            // false. The retry loop then returns the original 401 or 403.
            await LogApiExceptionAsync($"Auth/Extend({operationName})", ex);
            return false;
        }
    }

    /// <summary>
    /// Logs the exception. For FlurlHttpException it also tries to log the response body, either as
    /// extracted error details or as masked, truncated text.
    /// </summary>
    private static async Task LogApiExceptionAsync(string operation, Exception ex)
    {
        Log.Error(ex, "{Operation} failed.", operation);

        if (ex is not FlurlHttpException flurlEx)
        {
            return;
        }

        try
        {
            // There may be no body, for example when the request never got a response; a blank
            // body adds nothing to the log.
            string body = await flurlEx.GetResponseStringAsync();
            if (!string.IsNullOrWhiteSpace(body))
            {
                (string? errorCode, string? message) details = ExtractErrorDetails(body);
                // Structured code or message is preferred. Only when neither is found is the whole
                // body logged, masked and cut to 512 characters.
                if (!string.IsNullOrWhiteSpace(details.errorCode)
                    || !string.IsNullOrWhiteSpace(details.message))
                {
                    Log.Error(
                        "{Operation} error details: error_code={Code}, error_message={Message}",
                        operation,
                        SanitizeLogText(details.errorCode),
                        SanitizeLogText(details.message));
                }
                else
                {
                    Log.Error(
                        "{Operation} error body summary: contentLength={ContentLength}, body={Body}",
                        operation,
                        body.Length,
                        SanitizeLogText(body));
                }
            }
        }
        catch (Exception bodyEx)
        {
            // Failures while reading the body are logged here so they never replace the original
            // exception.
            Log.Error(bodyEx, "Failed to read/parse error body for {Operation}.", operation);
        }
    }

    /// <summary>
    /// Looks for top-level "error_code", then "code", then nested "error.code", and the same order
    /// for messages. {"error":{"code":"E1","message":"bad"}} gives ("E1","bad").
    /// </summary>
    private static (string? errorCode, string? message) ExtractErrorDetails(string body)
    {
        try
        {
            if (JsonConvert.DeserializeObject<JToken>(body) is JObject obj)
            {
                string? errorCode =
                    obj.Value<string>("error_code")
                    ?? obj.Value<string>("code")
                    ?? obj.SelectToken("error.code")?.Value<string>();

                string? message =
                    obj.Value<string>("error_message")
                    ?? obj.Value<string>("message")
                    ?? obj.SelectToken("error.message")?.Value<string>();

                // Either part can be null independently when only a code or only a message is
                // present.
                return (errorCode, message);
            }
        }
        catch
        {
        }

        // Invalid JSON or a top-level array or primitive gives (null, null).
        return (null, null);
    }

    /// <summary>
    /// Masks sensitive values in free text. "\"bt\": \"abc\"" becomes "\"bt\": \"***REDACTED***\"",
    /// and "rt=abc&amp;x=1" becomes "rt=***REDACTED***&amp;x=1".
    /// </summary>
    internal static string SanitizeLogText(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        string sanitized = text;
        foreach (string key in SensitiveLogKeys)
        {
            // JSON form: quoted key, colon and quoted value; the lazy match stops at the first
            // closing quote.
            sanitized = Regex.Replace(
                sanitized,
                @"(?i)(""" + Regex.Escape(key) + @""""
                + @"\s*:\s*"")(.*?)("")",
                "$1***REDACTED***$3",
                RegexOptions.CultureInvariant);

            // Key=value form: the value runs until &, whitespace, comma or semicolon.
            sanitized = Regex.Replace(
                sanitized,
                @"(?i)(" + Regex.Escape(key) + @"\s*=\s*)([^&\s,;]+)",
                "$1***REDACTED***",
                RegexOptions.CultureInvariant);
        }

        // The length cap applies after masking, so values beyond 512 characters are masked before
        // the text is cut.
        if (sanitized.Length > 512)
        {
            return sanitized[..512] + "...";
        }

        return sanitized;
    }

    public async Task<bool> LoadAndStoreSettingsAsync(
        Guid deviceId,
        string publicCert,
        System.Security.Cryptography.X509Certificates.X509Certificate2? cert,
        CancellationToken cancellationToken = default,
        bool quitOnServiceDisabled = true)
    {
        // Requests the Daemon slot, which ResolveBootstrapSlot can still replace with Ephemeral.
        return await LoadAndStoreSettingsAsync(
            deviceId,
            publicCert,
            cert,
            SessionSlot.Daemon,
            cancellationToken,
            quitOnServiceDisabled);
    }

    public async Task<bool> UpsertDeviceAuditSnapshotAsync(
        Guid deviceId,
        string publicCert,
        string auditSnapshotJson,
        CancellationToken cancellationToken = default)
    {
        // An empty device id or a blank snapshot returns false without any call.
        if (deviceId == Guid.Empty || string.IsNullOrWhiteSpace(auditSnapshotJson))
        {
            return false;
        }

        try
        {
            // Falls back to the stored Device:publicCert when none is passed, unlike
            // LoadAndStoreSettingsAsync, which sends what it is given.
            string resolvedPublicCert = !string.IsNullOrWhiteSpace(publicCert)
                ? publicCert
                : (_appConfig.Get<string>("Device:publicCert") ?? string.Empty);

            string version = string.Empty;
            // Version lookup failures are swallowed and an empty version is sent.
            try { version = _appDiagnostics.Collect().VelopackVersion ?? string.Empty; } catch { }
            DeviceInfoDto deviceInfo = CollectDeviceInfo();

            var model = new PropojkaDeviceSettingsModel
            {
                IdDevice = deviceId,
                Version = version,
                PublicCert = resolvedPublicCert,
                DeviceInfoJson = JsonConvert.SerializeObject(deviceInfo),
                Name = string.IsNullOrWhiteSpace(deviceInfo.MachineName) ? "Zařízení" : deviceInfo.MachineName,
                AuditSnapshotJson = auditSnapshotJson
            };

            // Uses Ephemeral or Daemon when either is set, falling back to Daemon.
            SessionSlot slot = ResolveBootstrapSlot(SessionSlot.Daemon);
            ApiCallResult response = await CallJsonWithStatusAsync(
                HttpMethod.Post,
                "Propojka/GetSetCreateDeviceSettings",
                slot,
                model,
                cancellationToken);

            // An empty body counts as success by status code alone.
            if (response.Data is null)
            {
                return response.StatusCode >= 200 && response.StatusCode < 300;
            }

            // Data is normally a JToken, so the second arm reserializes it to text for the DTO.
            PropojkaDeviceSettingsDto? deviceSettingsResult = response.Data switch
            {
                string raw => JsonConvert.DeserializeObject<PropojkaDeviceSettingsDto>(raw),
                _ => JsonConvert.DeserializeObject<PropojkaDeviceSettingsDto>(response.Data.ToString()!)
            };

            if (deviceSettingsResult != null)
            {
                // Stores the returned settings, but without the log-level or storage-endpoint
                // steps of the full load.
                _appConfig.SetDeviceSettings(deviceSettingsResult);
                return true;
            }

            // Falls back to the status code when the body parsed to a null DTO.
            return response.StatusCode >= 200 && response.StatusCode < 300;
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("GetSetCreateDeviceSettings(AuditSnapshot)", ex);
            return false;
        }
    }

    public async Task<bool> LoadAndStoreSettingsAsync(
        Guid deviceId,
        string publicCert,
        System.Security.Cryptography.X509Certificates.X509Certificate2? cert,
        SessionSlot slot,
        CancellationToken cancellationToken = default,
        bool quitOnServiceDisabled = true)
    {
        // The three ok flags together make up the final result. The service and profile-count
        // flags feed only the disabled-service decision at the end.
        bool okGlobal = false;
        bool okDevice = false;
        bool okProfiles = false;
        bool isServiceDisabled = false;
        bool isProfileCountKnown = false;
        int profilesCount = 0;
        // Resolved once for the global and device calls. Profiles always go through the S3 slot
        // inside RefreshExternalDataProfilesAsync.
        SessionSlot bootstrapSlot = ResolveBootstrapSlot(slot);
        #region GetGlobalSettings

        try
        {
            // Reset the storage cap state before loading the ApiCore response.
            _appConfig.Set("Internal:GlobalSettings:MaxFileMetadataJsonBytes:Present", false);
            _appConfig.Set("Internal:GlobalSettings:MaxFileMetadataJsonBytes:Raw", string.Empty);
            _appConfig.Set("GlobalSettings:MaxFileMetadataJsonBytes", null);

            // The status code is not checked. Any non-blank body that deserializes into a non-null
            // DTO counts as loaded.
            object? raw = await CallJsonAsync(
                HttpMethod.Get,
                "Propojka/GetGlobalSettings",
                bootstrapSlot,
                cancellationToken: cancellationToken);

            if (raw != null)
            {
                PropojkaGlobalSettingsDto? globalSettings = raw switch
                {
                    string json => JsonConvert.DeserializeObject<PropojkaGlobalSettingsDto>(json),
                    _ => JsonConvert.DeserializeObject<PropojkaGlobalSettingsDto>(raw.ToString()!)
                };

                if (globalSettings != null)
                {
                    _appConfig.SetGlobalSettings(globalSettings);
                    Log.Info("Loaded global settings from ApiCore.");
                    okGlobal = true;
                }
                else
                {
                    Log.Debug("GetGlobalSettings returned data but deserialization yielded null.");
                }
            }
            else
            {
                Log.Debug("GetGlobalSettings returned empty response.");
            }
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("GetGlobalSettings", ex);
        }

        #endregion

        #region GetSetCreateDeviceSettings

        // The version is collected once for the device model; lookup failures leave it empty.
        string version = string.Empty;
        try { version = _appDiagnostics.Collect().VelopackVersion ?? string.Empty; } catch { }
        try
        {
            DeviceInfoDto deviceInfo = CollectDeviceInfo();
            string deviceInfoJson = JsonConvert.SerializeObject(deviceInfo);

            // Sends the publicCert exactly as given, even when blank.
            var model = new PropojkaDeviceSettingsModel
            {
                IdDevice = deviceId,
                Version = version,
                PublicCert = publicCert,
                DeviceInfoJson = deviceInfoJson,
                Name = string.IsNullOrWhiteSpace(deviceInfo.MachineName) ? "Zařízení" : deviceInfo.MachineName
            };

            ApiCallResult response = await CallJsonWithStatusAsync(
                HttpMethod.Post,
                "Propojka/GetSetCreateDeviceSettings",
                bootstrapSlot,
                model,
                cancellationToken);

            if (response.Data is not null)
            {
                PropojkaDeviceSettingsDto? deviceSettings = response.Data switch
                {
                    string raw => JsonConvert.DeserializeObject<PropojkaDeviceSettingsDto>(raw),
                    _ => JsonConvert.DeserializeObject<PropojkaDeviceSettingsDto>(response.Data.ToString()!)
                };

                if (deviceSettings != null)
                {
                    _appConfig.SetDeviceSettings(deviceSettings);

                    string logLevel = deviceSettings.LogLevel;
                    string logLevelOverridesJson = deviceSettings.LogLevelOverridesJson;
                    // A local automation flag forces Trace and empties the per-logger overrides,
                    // replacing whatever the server sent.
                    if (_appConfig.Get<bool>("Local:Automation:ForceTraceLogging"))
                    {
                        logLevel = "Trace";
                        logLevelOverridesJson = "{}";
                        Log.Info("Smoke trace logging override active. Forcing effective log level to Trace.");
                    }

                    // Warnings from applying the levels are logged and do not stop the load.
                    DeviceLogLevelConfigurator.Apply(
                        logLevel,
                        logLevelOverridesJson,
                        warning => Log.Warn("Device logging override warning: {Warning}", warning));

                    Log.Info("Loaded device settings for device {DeviceId}.", deviceId);
                    // The endpoint refresh result is ignored; device settings count as loaded
                    // whether or not an S3 endpoint was found.
                    await EnsureStorageEndpointsAsync(cancellationToken);
                    okDevice = true;
                    // Missing Settings counts as enabled; only an explicit disabled flag sets
                    // this.
                    isServiceDisabled = deviceSettings.Settings is not null && !deviceSettings.Settings.IsServiceEnabled;
                }
                else
                {
                    Log.Debug("GetSetCreateDeviceSettings returned data but deserialization yielded null for device {DeviceId}. status={StatusCode} url={Url} contentLength={ContentLength}", deviceId, response.StatusCode, response.Url, response.ContentLength);
                }
            }
            else
            {
                Log.Debug("GetSetCreateDeviceSettings returned empty response for device {DeviceId}. status={StatusCode} url={Url}", deviceId, response.StatusCode, response.Url);
            }
        }
        catch (Exception ex)
        {
            await LogApiExceptionAsync("GetSetCreateDeviceSettings", ex);
        }

        #endregion

        #region GetExternalDataProfiles

        // Profiles are refreshed even when the global or device steps failed.
        int? refreshedProfilesCount = await RefreshExternalDataProfilesAsync(
            deviceId,
            cert,
            publicCert,
            cancellationToken);
        // Null means the refresh failed, got a 401 or got an empty body. A value, including 0,
        // means the stored profile set was replaced.
        if (refreshedProfilesCount.HasValue)
        {
            profilesCount = refreshedProfilesCount.Value;
            isProfileCountKnown = true;
            okProfiles = true;
        }

        #endregion

        if (isServiceDisabled)
        {
            // Examples: disabled with an unknown or zero count returns false when
            // quitOnServiceDisabled is true, and otherwise the combined flags. Disabled with 3
            // profiles logs and continues.
            if (!isProfileCountKnown || profilesCount == 0)
            {
                Log.Warn("Device settings indicate service is disabled and profile state is non-runnable (known={IsKnown}, count={Count}).", isProfileCountKnown, profilesCount);
                if (!quitOnServiceDisabled)
                {
                    Log.Debug("quitOnServiceDisabled is false, continuing execution.");
                    return okGlobal && okDevice && okProfiles;
                }

                Log.Warn("quitOnServiceDisabled is true and profile state is non-runnable. Returning failure to caller for lifecycle-managed shutdown.");
                return false;
            }

            Log.Info("Device settings indicate service is disabled, but {Count} profile(s) are available. Continuing execution.", profilesCount);
        }

        // True only when global settings, device settings and profiles all loaded.
        return okGlobal && okDevice && okProfiles;
    }

    public async Task<int?> RefreshExternalDataProfilesAsync(
        Guid deviceId,
        System.Security.Cryptography.X509Certificates.X509Certificate2? cert,
        string publicCert,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // A valid override id replaces the device id for this profile fetch only; an
            // unparsable override is ignored.
            string? overrideDevice = _appConfig.Get<string>("Local:ProfilesDeviceOverride");
            if (!string.IsNullOrWhiteSpace(overrideDevice)
                && Guid.TryParse(overrideDevice, out Guid overrideId))
            {
                deviceId = overrideId;
            }

            string endpoint = ResolveExternalProfilesEndpoint();
            string profilesUrl = $"{endpoint}?idDevice={deviceId}";
            Log.Debug("Fetching external data profiles from ApiCore for device {DeviceId}...", deviceId);

            // Always uses the S3 slot directly. If S3 has no session, the call throws and the
            // catch returns null.
            ApiCallResult profiles = await CallJsonWithStatusAsync(
                HttpMethod.Get, profilesUrl, SessionSlot.S3, null, cancellationToken);
            // A 401 that survived the extension retries clears the S3 session from memory and the
            // registry; 403 is not handled this way.
            if (profiles.StatusCode == 401)
            {
                ForgetRejectedS3Session();
                return null;
            }

            // A blank body leaves previously stored profiles untouched.
            if (profiles.Data is null)
            {
                Log.Debug("GetExternalDataProfiles returned empty response for device {DeviceId}. status={StatusCode} url={Url}", deviceId, profiles.StatusCode, profiles.Url);
                return null;
            }

            string? raw = profiles.Data is string str ? str : profiles.Data.ToString();
            if (!string.IsNullOrWhiteSpace(raw))
            {
                // The body text is parsed again so an array can be told apart from other shapes.
                object? token = JsonConvert.DeserializeObject<JToken>(raw);
                if (token is JArray array)
                {
                    List<ExternalDataProfile> profileList = array.ToObject<List<ExternalDataProfile>>()
                                                            ?? new List<ExternalDataProfile>();

                    // Replaces the stored profile set together with the certificate data passed
                    // in.
                    _appConfig.SetExternalDataProfiles(profileList, cert, publicCert);
                    Log.Info("Fetched {Count} external data profile(s) and stored to AppConfig.", profileList.Count);
                    return profileList.Count;
                }
            }

            // Objects, primitives and blank text land here. They store an empty set and return 0,
            // which counts as a known, empty profile state.
            Log.Warn("GetExternalDataProfiles returned a non-array payload. Treating as empty profile set. status={StatusCode} url={Url} contentLength={ContentLength}",
                profiles.StatusCode, profiles.Url, profiles.ContentLength);
            _appConfig.SetExternalDataProfiles(new List<ExternalDataProfile>(), cert, publicCert);
            return 0;
        }
        catch (Exception ex)
        {
            // Failures, including a missing S3 session or cancellation, leave stored profiles as
            // they were and return null.
            await LogApiExceptionAsync("GetExternalDataProfiles", ex);
            return null;
        }
    }

    private string ResolveExternalProfilesEndpoint()
    {
        // Only an AWS S3 data provider selects the AWS endpoint; any other kind, or no resolver,
        // uses the default.
        return _storageProviderSelectionResolver?.ResolveDataProviderKind() ==
               StorageProviderKind.AwsS3
            ? "Propojka/GetExternalDataProfilesAWS"
            : "Propojka/GetExternalDataProfiles";
    }

    private SessionSlot ResolveBootstrapSlot(SessionSlot requestedSlot)
    {
        // Prefer the ephemeral slot, then the daemon slot; otherwise use the requested slot.
        if (TryGetSession(SessionSlot.Ephemeral, out Session? _))
            return SessionSlot.Ephemeral;

        if (TryGetSession(SessionSlot.Daemon, out Session? _))
            return SessionSlot.Daemon;

        return requestedSlot;
    }

    /// <summary>
    /// Each field is gathered in its own try block, so one failure leaves the others filled.
    /// </summary>
    private static DeviceInfoDto CollectDeviceInfo()
    {
        var info = new DeviceInfoDto();

        try { info.MachineName = Environment.MachineName ?? string.Empty; }
        catch { info.MachineName = string.Empty; }

        try { info.OsVersion = System.Runtime.InteropServices.RuntimeInformation.OSDescription ?? string.Empty; }
        catch { info.OsVersion = string.Empty; }

        try
        {
            // Keeps interfaces that are up, excluding loopback and tunnel types, in the order the
            // platform returns them.
            var interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                            && n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback
                            && n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel)
                .ToList();

            // The first non-loopback IPv4 address across those interfaces. IPv6-only machines
            // report an empty string.
            var preferredIp = interfaces
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(ua => ua.Address)
                .FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                                     && !System.Net.IPAddress.IsLoopback(a));
            info.IpAddress = preferredIp?.ToString() ?? string.Empty;

            // Picks the first interface with an address of at least six bytes, which need not be
            // the interface the IP came from.
            var preferredMac = interfaces
                .Select(n => n.GetPhysicalAddress())
                .FirstOrDefault(pa => pa != null && pa.GetAddressBytes().Length >= 6);
            // PhysicalAddress.ToString yields uppercase hex digits without separators.
            info.MacAddress = preferredMac?.ToString() ?? string.Empty;
        }
        catch
        {
        }

        // Always returns an object; fields that could not be read hold empty strings or defaults.
        return info;
    }
}
