/*
 * Gives the device a persistent id kept in the registry. It also readies a client certificate and
 * loads remote settings for that id, and runs the prepare/complete cycle for server-issued
 * PropojkaRequest commands. EnsureDeviceIdAsync has to run first: its result is the id that
 * LoadAndStoreSettingsForDeviceAsync and the Prepare methods expect. Each Prepare method posts the
 * request id and device id to the fetch endpoint and decodes the base64 JSON command data to pick
 * a completion endpoint. It returns a context that the matching Complete method later posts the
 * outcome to. Most failures are logged and turned into null, false or a fallback endpoint rather
 * than thrown.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NLog;
using System.Net.Http;
using System.Text;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyDeviceBootstrapService : ILegacyDeviceBootstrapService
{
    private const string RegistryPath = @"Software\Torterex\Propojka";
    /// <summary>
    /// Shared by all three Prepare methods: posting a request id and device id here returns the
    /// request's base64-encoded command data.
    /// </summary>
    private const string FetchPropojkaRequestEndpoint = "Propojka/GetPropojkaRequestAndSetDeviceId";
    /// <summary>
    /// Used when the agent-setup command data is missing, undecodable or names no completion
    /// endpoint.
    /// </summary>
    private const string CompleteAgentSetupFallbackEndpoint = "Propojka/PropojkaRequest/CompleteAgentSetup";
    /// <summary>
    /// Same fallback role as the agent-setup endpoint, for configuration-snapshot requests.
    /// </summary>
    private const string CompleteGetCurrentConfigurationFallbackEndpoint = "Propojka/PropojkaRequest/CompleteGetCurrentConfiguration";
    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    private readonly IRegistryStore _registryStore;
    private readonly IDeviceCertificateService _deviceCertificateService;
    private readonly IApiCoreHelper _apiCoreHelper;
    private readonly IAppConfig _appConfig;
    private readonly ILegacyOptions _legacyOptions;

    public LegacyDeviceBootstrapService(
        IRegistryStore registryStore,
        IDeviceCertificateService deviceCertificateService,
        IApiCoreHelper apiCoreHelper,
        IAppConfig appConfig,
        ILegacyOptions legacyOptions)
    {
        _registryStore = registryStore;
        _deviceCertificateService = deviceCertificateService;
        _apiCoreHelper = apiCoreHelper;
        _appConfig = appConfig;
        _legacyOptions = legacyOptions;
    }

    public async Task<Guid?> EnsureDeviceIdAsync(CancellationToken token)
    {
        // Cancellation before the start returns null without reading or writing the registry.
        if (token.IsCancellationRequested)
            return null;

        try
        {
            // A missing value or one that is not a valid GUID both lead to a fresh id being minted
            // and stored.
            if (!Guid.TryParse(_registryStore.Get("Software\\Torterex\\Propojka", "DeviceId"), out var deviceId))
            {
                deviceId = Guid.NewGuid();
                _registryStore.Set("Software\\Torterex\\Propojka", "DeviceId", deviceId.ToString());
                Log.Info("Created new DeviceId in registry.");
                // Runs after the new id is already written. If the deletion throws, the catch
                // returns null, but the registry keeps the new id, so the next call loads it and
                // takes the else branch without deleting.
                await _deviceCertificateService.DeleteClientCertificate();
            }
            else
            {
                Log.Info("Loaded DeviceId from registry.");
            }

            // Puts the id in NLog's global diagnostics context, so layouts can include it in every
            // later log entry.
            NLog.GlobalDiagnosticsContext.Set("DeviceId", deviceId.ToString());
            _legacyOptions.SetDeviceId(deviceId);
            return deviceId;
        }
        catch (Exception ex)
        {
            // Any exception from the registry or certificate service ends as null. Callers then
            // get no id, and LoadAndStoreSettingsForDeviceAsync does nothing.
            Log.Warn(ex, "Failed to load/create DeviceId.");
            return null;
        }
    }

    public async Task LoadAndStoreSettingsForDeviceAsync(Guid? deviceId, CancellationToken token)
    {
        try
        {
            // A null id, for example after EnsureDeviceIdAsync failed, or a cancelled token ends
            // the call silently.
            if (!deviceId.HasValue || token.IsCancellationRequested)
                return;

            // The certificate comes first because both the exported PEM and the settings call need
            // it. The PEM is stored in options before the settings request is sent.
            var clientCertificate = await _deviceCertificateService.GetOrCreateClientCertificate(deviceId.Value);
            var publicKeyCertPem = _deviceCertificateService.ExportPublicCertificatePem(clientCertificate);
            _legacyOptions.SetPublicCert(publicKeyCertPem);
            Log.Info("Client certificate ready.");

            await _apiCoreHelper.LoadAndStoreSettingsAsync(deviceId.Value, publicKeyCertPem, clientCertificate, SessionSlot.S3, token);
            Log.Info("Settings loaded and stored.");
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so the caller cannot tell from this method
            // whether settings were loaded.
            Log.Error(ex, "Failed to load/store settings via ApiCoreHelper.");
        }
    }

    public void LogAppConfigSnapshot()
    {
        try
        {
            // Failures to serialize the config are logged at debug level only and never reach the
            // caller.
            var appConfigJson = JsonConvert.SerializeObject(_appConfig.SerializeToJsonDictionary());
            Log.Debug("AppConfig contents: " + appConfigJson);
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Failed to serialize AppConfig contents for logging.");
        }
    }

    public async Task<AgentSetupRequestContext?> PrepareAgentSetupRequestAsync(string? requestIdRaw, Guid? deviceId, CancellationToken token)
    {
        // A blank or non-GUID request id returns null without any network call. The Complete
        // method then treats that null as failure.
        if (string.IsNullOrWhiteSpace(requestIdRaw) || !Guid.TryParse(requestIdRaw, out var requestId))
            return null;

        var completeRequestEp = CompleteAgentSetupFallbackEndpoint;
        // Without a device id, the request is not fetched and the fallback endpoint is kept.
        if (deviceId.HasValue)
        {
            try
            {
                var parsedRequest = await _apiCoreHelper.CallJsonAsync<CommandDataPropojkaRequestDto>(
                    HttpMethod.Post,
                    FetchPropojkaRequestEndpoint,
                    new
                    {
                        IdPropojkaRequest = requestId,
                        IdDevice = deviceId
                    },
                    cancellationToken: token);

                var commandData = TryParseAgentSetupCommandData(parsedRequest?.CommandDataBase64);
                // Only a non-blank endpoint overrides the fallback. Command data of
                // {"CompleteRequestEp":""}, or data that fails to decode, leaves the fallback
                // endpoint in place.
                if (!string.IsNullOrWhiteSpace(commandData?.CompleteRequestEp))
                    completeRequestEp = commandData.CompleteRequestEp;
            }
            catch (Exception ex)
            {
                // The catch also takes cancellation of the fetch, so a cancelled token still
                // yields a context with the fallback endpoint.
                Log.Warn(ex, "Failed to fetch AgentSetup PropojkaRequest. Falling back to default completion endpoint.");
            }
        }

        return new AgentSetupRequestContext(requestId, completeRequestEp);
    }

    public async Task<bool> CompleteAgentSetupRequestAsync(
        AgentSetupRequestContext? context,
        bool success,
        string? message,
        CancellationToken token,
        string? finalOutcome = null,
        string? abortReasonCode = null,
        string? abortMessage = null)
    {
        // A null context, which the Prepare method returns for an invalid request id, gives false
        // without any call.
        if (context is null)
            return false;

        try
        {
            // The server's bool is returned as is, so false means either a server refusal or the
            // exception path below.
            return await _apiCoreHelper.CallJsonAsync<bool>(
                HttpMethod.Post,
                context.CompleteRequestEp,
                new
                {
                    IdPropojkaRequest = context.RequestId,
                    Success = success,
                    Message = message,
                    FinalOutcome = finalOutcome,
                    AbortReasonCode = abortReasonCode,
                    AbortMessage = abortMessage
                },
                cancellationToken: token);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to complete AgentSetup PropojkaRequest. requestId={RequestId}", context.RequestId);
            return false;
        }
    }

    public async Task<CurrentConfigurationRequestContext?> PrepareCurrentConfigurationRequestAsync(string? requestIdRaw, Guid? deviceId, CancellationToken token)
    {
        // Follows the same steps as PrepareAgentSetupRequestAsync and differs only in its fallback
        // endpoint and the DTO it decodes into.
        if (string.IsNullOrWhiteSpace(requestIdRaw) || !Guid.TryParse(requestIdRaw, out var requestId))
            return null;

        var completeRequestEp = CompleteGetCurrentConfigurationFallbackEndpoint;
        if (deviceId.HasValue)
        {
            try
            {
                var parsedRequest = await _apiCoreHelper.CallJsonAsync<CommandDataPropojkaRequestDto>(
                    HttpMethod.Post,
                    FetchPropojkaRequestEndpoint,
                    new
                    {
                        IdPropojkaRequest = requestId,
                        IdDevice = deviceId
                    },
                    cancellationToken: token);

                var commandData = TryParseCurrentConfigurationCommandData(parsedRequest?.CommandDataBase64);
                if (!string.IsNullOrWhiteSpace(commandData?.CompleteRequestEp))
                    completeRequestEp = commandData.CompleteRequestEp;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Failed to fetch GetCurrentConfiguration PropojkaRequest. Falling back to default completion endpoint.");
            }
        }

        return new CurrentConfigurationRequestContext(requestId, completeRequestEp);
    }

    public async Task<bool> CompleteCurrentConfigurationRequestAsync(
        CurrentConfigurationRequestContext? context,
        bool success,
        string? message,
        API_Shared.DTO.Propojka.GetCurrentConfigurationSnapshotDto? snapshot,
        CancellationToken token,
        string? finalOutcome = null,
        string? abortReasonCode = null,
        string? abortMessage = null)
    {
        if (context is null)
            return false;

        try
        {
            // Same body as the agent-setup completion, plus the configuration snapshot, which may
            // be null.
            return await _apiCoreHelper.CallJsonAsync<bool>(
                HttpMethod.Post,
                context.CompleteRequestEp,
                new
                {
                    IdPropojkaRequest = context.RequestId,
                    Success = success,
                    Message = message,
                    Snapshot = snapshot,
                    FinalOutcome = finalOutcome,
                    AbortReasonCode = abortReasonCode,
                    AbortMessage = abortMessage
                },
                cancellationToken: token);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to complete GetCurrentConfiguration PropojkaRequest. requestId={RequestId}", context.RequestId);
            return false;
        }
    }

    public async Task<PropojkaCommandRequestContext?> PreparePropojkaCommandRequestAsync(
        string? requestIdRaw,
        Guid? deviceId,
        string fallbackCompleteEndpoint,
        CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(requestIdRaw) || !Guid.TryParse(requestIdRaw, out var requestId))
            return null;

        // This base context holds only the id and the caller's fallback endpoint. It is returned
        // when there is no device id, no usable command data, or the fetch fails.
        var context = new PropojkaCommandRequestContext(requestId, fallbackCompleteEndpoint);
        if (!deviceId.HasValue)
            return context;

        try
        {
            var parsedRequest = await _apiCoreHelper.CallJsonAsync<CommandDataPropojkaRequestDto>(
                HttpMethod.Post,
                FetchPropojkaRequestEndpoint,
                new
                {
                    IdPropojkaRequest = requestId,
                    IdDevice = deviceId
                },
                cancellationToken: token);

            var commandData = TryParsePropojkaCommandData(parsedRequest?.CommandDataBase64);
            // Empty or undecodable command data returns the base context, so Path, IdDevice and
            // SampleLimit stay unset.
            if (commandData is null)
                return context;

            var completeRequestEp = string.IsNullOrWhiteSpace(commandData.CompleteRequestEp)
                ? fallbackCompleteEndpoint
                : commandData.CompleteRequestEp;

            // Carries the command's path, target device id and sample limit, all possibly null,
            // through to the caller.
            return new PropojkaCommandRequestContext(requestId, completeRequestEp, commandData.Path, commandData.IdDevice, commandData.SampleLimit);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Failed to fetch polling command PropojkaRequest. Falling back to default completion endpoint. requestId={RequestId}", requestId);
            return context;
        }
    }

    public async Task<bool> CompletePropojkaCommandRequestAsync(
        PropojkaCommandRequestContext? context,
        bool success,
        string? message,
        string? payloadPropertyName,
        object? payload,
        CancellationToken token,
        string? finalOutcome = null,
        string? abortReasonCode = null,
        string? abortMessage = null)
    {
        if (context is null)
            return false;

        try
        {
            // The keys use ordinal comparison, so "message" would be a separate key from
            // "Message".
            var body = new Dictionary<string, object?>(StringComparer.Ordinal)
            {
                ["IdPropojkaRequest"] = context.RequestId,
                ["Success"] = success,
                ["Message"] = message,
                ["FinalOutcome"] = finalOutcome,
                ["AbortReasonCode"] = abortReasonCode,
                ["AbortMessage"] = abortMessage
            };

            // A blank property name drops the payload. A name equal to a fixed key, such as
            // "Success", overwrites that entry with the payload.
            if (!string.IsNullOrWhiteSpace(payloadPropertyName))
                body[payloadPropertyName] = payload;

            return await _apiCoreHelper.CallJsonAsync<bool>(
                HttpMethod.Post,
                context.CompleteRequestEp,
                body,
                cancellationToken: token);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to complete polling command PropojkaRequest. requestId={RequestId}", context.RequestId);
            return false;
        }
    }

    /// <summary>
    /// Decodes base64 to bytes, reads them as UTF-8 and deserializes the JSON. Bad base64 or bad
    /// JSON is logged and gives null, so callers keep their fallback endpoint.
    /// </summary>
    private static AgentSetupCommandDataDto? TryParseAgentSetupCommandData(string? commandDataBase64)
    {
        if (string.IsNullOrWhiteSpace(commandDataBase64))
            return null;

        try
        {
            var bytes = Convert.FromBase64String(commandDataBase64);
            var json = Encoding.UTF8.GetString(bytes);
            return JsonConvert.DeserializeObject<AgentSetupCommandDataDto>(json);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Failed to parse AgentSetup command data payload.");
            return null;
        }
    }

    /// <summary>
    /// Same decoding steps as the agent-setup parser, into the configuration command DTO.
    /// </summary>
    private static GetCurrentConfigurationCommandDataDto? TryParseCurrentConfigurationCommandData(string? commandDataBase64)
    {
        if (string.IsNullOrWhiteSpace(commandDataBase64))
            return null;

        try
        {
            var bytes = Convert.FromBase64String(commandDataBase64);
            var json = Encoding.UTF8.GetString(bytes);
            return JsonConvert.DeserializeObject<GetCurrentConfigurationCommandDataDto>(json);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Failed to parse GetCurrentConfiguration command data payload.");
            return null;
        }
    }

    /// <summary>
    /// Same decoding steps, into the DTO that also carries path, device id and sample limit.
    /// </summary>
    private static PropojkaCommandDataDto? TryParsePropojkaCommandData(string? commandDataBase64)
    {
        if (string.IsNullOrWhiteSpace(commandDataBase64))
            return null;

        try
        {
            var bytes = Convert.FromBase64String(commandDataBase64);
            var json = Encoding.UTF8.GetString(bytes);
            return JsonConvert.DeserializeObject<PropojkaCommandDataDto>(json);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Failed to parse polling command data payload.");
            return null;
        }
    }

    /// <summary>
    /// Only the base64 command data is read from the fetch response. The JsonProperty attribute
    /// maps it to the camel-case "commandDataBase64" key.
    /// </summary>
    private sealed class CommandDataPropojkaRequestDto
    {
        [JsonProperty("commandDataBase64")]
        public string? CommandDataBase64 { get; set; } = string.Empty;
    }

    private sealed class AgentSetupCommandDataDto
    {
        /// <summary>
        /// Defaults to empty, so an absent key counts as blank and the fallback endpoint is used.
        /// </summary>
        public string? CompleteRequestEp { get; set; } = string.Empty;
    }

    private sealed class GetCurrentConfigurationCommandDataDto
    {
        public string? CompleteRequestEp { get; set; } = string.Empty;
    }

    private sealed class PropojkaCommandDataDto
    {
        public string? CompleteRequestEp { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so keys absent from the command JSON stay null in the returned context.
        /// </summary>
        public string? Path { get; set; }

        public Guid? IdDevice { get; set; }

        public int? SampleLimit { get; set; }
    }
}
