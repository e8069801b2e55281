/*
 * Turns realtime daemon command envelopes into result envelopes. ProcessAsync resolves the command
 * type without regard to case, routes it to one handler, and turns any exception that escapes a
 * handler into a COMMAND_HANDLER_EXCEPTION result. EreceptNew and Epoukaz are rewritten into a
 * protocol URI that carries base64url-encoded session auth, then replayed through the legacy
 * command runner. AgentSetup and GetCurrentConfiguration call their services with arguments built
 * from the session. GetPairingPreview, ProbeFile and RunDryRun work on the chosen external data
 * profile and its folder, composing metadata envelopes through the shared extractor and composer.
 * Every result echoes the incoming message, correlation and tenant ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using QuataVik.DTO.Propojka;
using QuataVik.Models;
using QuataVik.NewExtLogic;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
namespace QuataVik.Services.Startup;
/// <summary>
/// Holds only readonly injected services and a logger, so each command is handled from its own
/// envelope plus the current settings and session state.
/// </summary>
internal sealed class DaemonCommandProcessor
{
/// <summary>
/// Lists the command type strings that ResolveRoute maps to a real route; it has to stay in step
/// with ResolveRoute's comparisons and the constants at the end of the class, or a listed type
/// would still fall through to NOT_IMPLEMENTED.
/// </summary>
internal static readonly string[] SupportedCommandTypes =
    [
        AgentSetupCommandType,
        GetCurrentConfigurationCommandType,
        EreceptNewCommandType,
        EpoukazCommandType,
        GetPairingPreviewCommandType,
        GetWatcherStatusCommandType,
        ProbeFileCommandType,
        RunDryRunCommandType,
    ];
/// <summary>
/// Payload property names accepted, in any case, as the file path for ProbeFile; for JSON object
/// payloads the first matching property in payload order wins, for dictionaries the first key in
/// this array order.
/// </summary>
private static readonly string[] PathPayloadKeys = [ "path", "filePath", "clientPath", "localPath" ];
/// <summary>
/// Names read as an optional label that is echoed back in the ProbeFile result.
/// </summary>
private static readonly string[] LabelPayloadKeys = [ "label", "displayName" ];
/// <summary>
/// Metadata key endings that StripLocalPaths removes, matched as the whole key or after a dot,
/// case-insensitively: "dicom.fullPath" and "FullPath" are removed but "myfullPath" is kept.
/// </summary>
private static readonly string[] LocalPathMetadataSuffixes = [ "fullPath", "directoryName", "parentFolderName" ];
/// <summary>
/// Metadata key prefixes whose values RedactIdentifiers masks; the comparison ignores case, so
/// "DICOM.Tag" counts too.
/// </summary>
private static readonly string[] RedactableMetadataPrefixes = [ "dicom.", "tiff." ];
    private readonly IAppConfig _appConfig;
    private readonly IAppSettings _appSettings;
    private readonly ISessionStateService _sessionStateService;
    private readonly ILegacyDeviceBootstrapService _deviceBootstrapService;
    private readonly IActivePropojkaRequestCoordinator _activePropojkaRequestCoordinator;
    private readonly IAgentSetupRestartSignal _agentSetupRestartSignal;
    private readonly GetCurrentConfigurationService _getCurrentConfigurationService;
    private readonly ILegacyCommandRunner _legacyCommandRunner;
    private readonly IPairingAutoDetectService _pairingAutoDetectService;
    private readonly IMetadataSourceExtractor _metadataSourceExtractor;
    private readonly IApiCoreHelper _apiCoreHelper;
    private readonly IWatcherManager _watcherManager;
    /// <summary>
    /// Optional; when null, a profile's folder is its stored Path as it stands.
    /// </summary>
    private readonly IProfileFolderResolver? _folderResolver;
    /// <summary>
    /// Optional; when null, the legacy dispatch skips both suppression calls.
    /// </summary>
    private readonly IActivationContext? _activationContext;
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    /// <summary>
    /// Stores the dependencies without checking them; the two optional ones may be null, and every
    /// use of them is null-guarded.
    /// </summary>
    public DaemonCommandProcessor(
        IAppConfig appConfig,
        IAppSettings appSettings,
        ISessionStateService sessionStateService,
        ILegacyDeviceBootstrapService deviceBootstrapService,
        IActivePropojkaRequestCoordinator activePropojkaRequestCoordinator,
        IAgentSetupRestartSignal agentSetupRestartSignal,
        GetCurrentConfigurationService getCurrentConfigurationService,
        ILegacyCommandRunner legacyCommandRunner,
        IPairingAutoDetectService pairingAutoDetectService,
        IMetadataSourceExtractor metadataSourceExtractor,
        IApiCoreHelper apiCoreHelper,
        IWatcherManager watcherManager,
        IProfileFolderResolver? profileFolderResolver = null,
        IActivationContext? activationContext = null)
    {
        _appConfig = appConfig;
        _appSettings = appSettings;
        _sessionStateService = sessionStateService;
        _deviceBootstrapService = deviceBootstrapService;
        _activePropojkaRequestCoordinator = activePropojkaRequestCoordinator;
        _agentSetupRestartSignal = agentSetupRestartSignal;
        _getCurrentConfigurationService = getCurrentConfigurationService;
        _legacyCommandRunner = legacyCommandRunner;
        _pairingAutoDetectService = pairingAutoDetectService;
        _metadataSourceExtractor = metadataSourceExtractor;
        _apiCoreHelper = apiCoreHelper;
        _watcherManager = watcherManager;
        _folderResolver = profileFolderResolver;
        _activationContext = activationContext;
    }
    /// <summary>
    /// Compares with ordinal ignore-case, so "agentsetup" and "AgentSetup" both give AgentSetup; a
    /// null, empty or unlisted type gives Unknown, which ProcessAsync answers with NOT_IMPLEMENTED.
    /// </summary>
    internal static DaemonCommandRoute ResolveRoute(string? commandType)
    {
        if (string.Equals(commandType, AgentSetupCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.AgentSetup;
        }
        if (string.Equals(commandType, GetCurrentConfigurationCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.GetCurrentConfiguration;
        }
        if (string.Equals(commandType, EreceptNewCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.EreceptNew;
        }
        if (string.Equals(commandType, EpoukazCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.Epoukaz;
        }
        if (string.Equals(commandType, GetPairingPreviewCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.GetPairingPreview;
        }
        if (string.Equals(commandType, GetWatcherStatusCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.GetWatcherStatus;
        }
        if (string.Equals(commandType, ProbeFileCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.ProbeFile;
        }
        if (string.Equals(commandType, RunDryRunCommandType, StringComparison.OrdinalIgnoreCase))
        {
            return DaemonCommandRoute.RunDryRun;
        }
        return DaemonCommandRoute.Unknown;
    }
    /// <summary>
    /// Handler problems come back as results, not exceptions: each handler returns its own failed
    /// result for expected problems, and this outer catch turns anything else into
    /// COMMAND_HANDLER_EXCEPTION with the exception message.
    /// </summary>
    public async Task<DaemonCommandResultEnvelopeDto> ProcessAsync(
        DaemonCommandEnvelopeDto command,
        CancellationToken token)
    {
        try
        {
            var route = ResolveRoute(command.CommandType);
            // EreceptNew and Epoukaz share one handler and differ only in the protocol token, type
            // name and failure code passed to it.
            return route switch
            {
                DaemonCommandRoute.AgentSetup => await ProcessAgentSetupCommandAsync(command, token).ConfigureAwait(false),
                DaemonCommandRoute.GetCurrentConfiguration => await ProcessGetCurrentConfigurationCommandAsync(command, token).ConfigureAwait(false),
                DaemonCommandRoute.EreceptNew => await ProcessLegacyProtocolCommandAsync(
                    command,
                    token,
                    ProtocolCommandEreceptNew,
                    EreceptNewCommandType,
                    "ERECEPTNEW_DISPATCH_FAILED").ConfigureAwait(false),
                DaemonCommandRoute.Epoukaz => await ProcessLegacyProtocolCommandAsync(
                    command,
                    token,
                    ProtocolCommandEpoukaz,
                    EpoukazCommandType,
                    "EPOUKAZ_DISPATCH_FAILED").ConfigureAwait(false),
                DaemonCommandRoute.GetPairingPreview => await ProcessGetPairingPreviewCommandAsync(command, token).ConfigureAwait(false),
                DaemonCommandRoute.GetWatcherStatus => await ProcessGetWatcherStatusCommandAsync(command, token).ConfigureAwait(false),
                DaemonCommandRoute.ProbeFile => await ProcessProbeFileCommandAsync(command, token).ConfigureAwait(false),
                DaemonCommandRoute.RunDryRun => await ProcessRunDryRunCommandAsync(command, token).ConfigureAwait(false),
                _ => BuildNotImplementedResult(command),
            };
        }
        catch (Exception ex)
        {
            _logger.Error(ex,
                "Realtime daemon command failed in handler. commandType={CommandType} correlationId={CorrelationId}",
                command.CommandType,
                command.CorrelationId);
            return BuildFailedResult(command, "COMMAND_HANDLER_EXCEPTION", ex.Message);
        }
    }
    /// <summary>
    /// Replays a realtime command through the legacy protocol-activation pipeline: validate the
    /// session arguments, pack them into a protocol URI, wrap that in a hidden daemon-mode startup
    /// context and await the runner. Success only means the runner returned without throwing; what
    /// it did with the command is not inspected.
    /// </summary>
    private async Task<DaemonCommandResultEnvelopeDto> ProcessLegacyProtocolCommandAsync(
        DaemonCommandEnvelopeDto command,
        CancellationToken token,
        string protocolCommandToken,
        string commandType,
        string failureErrorCode)
    {
        // Validation runs before the desktop check, so a bad correlation id or a missing session
        // user is reported even when no desktop lifetime exists.
        if (!TryBuildApiCoreArgs(command, out var args, out var validationError))
        {
            return BuildFailedResult(command, "VALIDATION_FAILED", validationError);
        }
        if (!TryBuildRealtimeProtocolUri(protocolCommandToken, args, out var protocolUri, out var protocolUriError))
        {
            return BuildFailedResult(command, "PROTOCOL_URI_BUILD_FAILED", protocolUriError);
        }
        // The runner needs a classic desktop lifetime, so this only works while Avalonia runs with
        // one; otherwise the command is not dispatched and a failed result comes back.
        var desktop = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
        if (desktop == null)
        {
            return BuildFailedResult(
                command,
                "DESKTOP_LIFETIME_UNAVAILABLE",
                $"Cannot execute realtime {commandType} command because desktop lifetime is unavailable.");
        }
        try
        {
            var startupContext = BuildRealtimeStartupContext(desktop, protocolUri);
            // As for a link handed over: the main window's init must not take the process
            // arguments for the command, nor run a mode of its own; the runner runs this one.
            _activationContext?.SuppressNextInitUriConsumption();
            _activationContext?.SuppressNextStartupModeExecution();
            // The token is passed through, so a cancellation surfaces as an exception here and is
            // reported under the caller-supplied failure code.
            await _legacyCommandRunner.RunAsync(startupContext, token).ConfigureAwait(false);
            return BuildResult(command, true, $"{commandType} command dispatched to legacy execution pipeline.", new
            {
                CommandType = commandType
            });
        }
        catch (Exception ex)
        {
            _logger.Error(ex,
                "Realtime {CommandType} dispatch failed. correlationId={CorrelationId}",
                commandType,
                command.CorrelationId);
            return BuildFailedResult(command, failureErrorCode, ex.Message);
        }
    }
    /// <summary>
    /// Runs the configuration service with session-derived arguments; a false return and a thrown
    /// exception give different error codes.
    /// </summary>
    private async Task<DaemonCommandResultEnvelopeDto> ProcessGetCurrentConfigurationCommandAsync(
        DaemonCommandEnvelopeDto command,
        CancellationToken token)
    {
        if (!TryBuildApiCoreArgs(command, out var args, out var validationError))
        {
            return BuildFailedResult(command, "VALIDATION_FAILED", validationError);
        }
        try
        {
            var success = await _getCurrentConfigurationService.ProcessAsync(args, token).ConfigureAwait(false);
            if (success)
            {
                return BuildResult(command, true, "GetCurrentConfiguration finished successfully.");
            }
            return BuildFailedResult(command, "GET_CURRENT_CONFIGURATION_FAILED", "GetCurrentConfiguration processing failed.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex,
                "Realtime GetCurrentConfiguration execution failed. correlationId={CorrelationId}",
                command.CorrelationId);
            return BuildFailedResult(command, "GET_CURRENT_CONFIGURATION_EXCEPTION", ex.Message);
        }
    }
    /// <summary>
    /// Completes device agent setup in a fixed order: ensure a device id, prepare a request
    /// context, register an abort handler for it, load the settings for the device, then report
    /// completion. The abort handler stays registered only while this method runs, because finally
    /// clears it by request id whatever the outcome.
    /// </summary>
    private async Task<DaemonCommandResultEnvelopeDto> ProcessAgentSetupCommandAsync(
        DaemonCommandEnvelopeDto command,
        CancellationToken token)
    {
        if (!TryBuildApiCoreArgs(command, out var args, out var validationError))
        {
            return BuildFailedResult(command, "VALIDATION_FAILED", validationError);
        }
        // Declared outside the try so the catch can report failure on it and finally can
        // unregister it; it stays null if preparation throws, and then neither step happens.
        AgentSetupRequestContext? requestContext = null;
        try
        {
            var ensuredDeviceId = await _deviceBootstrapService.EnsureDeviceIdAsync(token).ConfigureAwait(false);
            requestContext = await _deviceBootstrapService.PrepareAgentSetupRequestAsync(
                args.Id,
                ensuredDeviceId,
                token).ConfigureAwait(false);
            if (requestContext == null)
            {
                return BuildFailedResult(command, "AGENT_SETUP_REQUEST_CONTEXT_MISSING", "AgentSetup request context could not be prepared.");
            }
            // If an abort arrives for this request id while setup runs, the callback completes the
            // request as failed, with the Aborted outcome and the abort's reason code and message.
            _activePropojkaRequestCoordinator.Register(new ActivePropojkaRequest(
                requestContext.RequestId,
                (abortCommand, ct) => _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                    requestContext,
                    false,
                    abortCommand.Message,
                    ct,
                    AbortedFinalOutcome,
                    abortCommand.AbortReasonCode,
                    abortCommand.Message)));
            await _deviceBootstrapService.LoadAndStoreSettingsForDeviceAsync(ensuredDeviceId, token).ConfigureAwait(false);
            _deviceBootstrapService.LogAppConfigSnapshot();
            // Success is reported only here; the catch reports failure instead, and a false return
            // becomes AGENT_SETUP_COMPLETION_FAILED without a second completion call.
            var completed = await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                requestContext,
                true,
                "Agent setup completed.",
                token).ConfigureAwait(false);
            if (!completed)
            {
                return BuildFailedResult(command, "AGENT_SETUP_COMPLETION_FAILED", "AgentSetup completion callback failed.");
            }
            // Persists the daemon flag, then reads it back; a restart is requested only if the
            // stored local settings really show RunAsDaemon. Otherwise setup still counts as
            // successful and only a warning is logged.
            _appSettings.SetRunAsDaemon(true);
            if (_appSettings.GetLocal().RunAsDaemon)
            {
                _agentSetupRestartSignal.RequestRestart();
                _logger.Info("Realtime AgentSetup: lifecycle restart requested.");
            }
            else
            {
                _logger.Warn("Realtime AgentSetup: completion succeeded but RunAsDaemon flag could not be enabled.");
            }
            return BuildResult(command, true, "Agent setup completed.");
        }
        catch (Exception ex)
        {
            _logger.Error(ex,
                "Realtime AgentSetup execution failed. correlationId={CorrelationId}",
                command.CorrelationId);
            if (requestContext != null)
            {
                // Reports the failure on the prepared request with the exception message before
                // the failed result is returned.
                await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                    requestContext,
                    false,
                    ex.Message,
                    token).ConfigureAwait(false);
            }
            return BuildFailedResult(command, "AGENT_SETUP_EXCEPTION", ex.Message);
        }
        finally
        {
            if (requestContext != null)
            {
                _activePropojkaRequestCoordinator.Clear(requestContext.RequestId);
            }
        }
    }

/// <summary>
/// Scans a sample of the profile folder with the pairing auto-detect service and returns the
/// detection flattened into an anonymous object, with the property names written here.
/// </summary>
private async Task<DaemonCommandResultEnvelopeDto> ProcessGetPairingPreviewCommandAsync(
    DaemonCommandEnvelopeDto command,
    CancellationToken token)
{
    try
    {
        var profile = ResolveConfiguredProfile();
        // The folder comes from the resolver when one is injected, else from the profile's stored
        // Path; no profile gives a null folder and so NO_PROFILE_FOLDER.
        var folder = profile == null ? null : _folderResolver == null ? profile.Path : _folderResolver.Resolve(profile);
        // Existence is checked here, unlike in ResolveConfiguredProfile, so a profile whose folder
        // is missing on this machine fails instead of scanning nothing.
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            return BuildFailedResult(command, "NO_PROFILE_FOLDER", "No external data profile with a readable local folder is configured.");
        }

        // Task.Run moves the detection, including any synchronous start of DetectAsync, off the
        // calling thread; the returned task is unwrapped, so result is the detection itself. This
        // call passes true as the third request argument, where RunDryRun passes false.
        var result = await Task.Run(
            () => _pairingAutoDetectService.DetectAsync(new PairingAutoDetectRequest(folder, SampleLimit, true, null), token),
            token).ConfigureAwait(false);
        return BuildResult(command, true, "Pairing preview generated.", new
        {
            filesScanned = result.FilesScanned,
            detectedTypes = result.DetectedTypes.Select(type => new
            {
                extension = type.Extension,
                signature = type.Signature,
                count = type.Count,
            }).ToArray(),
            selection = new
            {
                fileMask = result.Selection.FileMask,
                fileRegexMask = result.Selection.FileRegexMask,
                folderRegexMask = result.Selection.FolderRegexMask,
            },
            rules = result.Rules.Select(rule => new
            {
                ruleId = rule.RuleId,
                priority = rule.Priority,
                reason = rule.Reason,
                filesWithValue = rule.FilesWithValue,
                filesScanned = rule.FilesScanned,
                confidence = rule.Confidence,
            }).ToArray(),
            unusedSignals = result.UnusedSignals.Select(signal => new
            {
                signal = signal.Signal,
                reason = signal.Reason,
                filesDetected = signal.FilesDetected,
            }).ToArray(),
            warnings = result.Warnings.ToArray(),
        });
    }
    catch (Exception ex)
    {
        _logger.Error(ex, "Realtime GetPairingPreview execution failed. correlationId={CorrelationId}", command.CorrelationId);
        return BuildFailedResult(command, "GET_PAIRING_PREVIEW_FAILED", ex.Message);
    }
}

/// <summary>
/// Builds a status snapshot synchronously and wraps it in a completed task; the token is not used.
/// </summary>
private Task<DaemonCommandResultEnvelopeDto> ProcessGetWatcherStatusCommandAsync(DaemonCommandEnvelopeDto command, CancellationToken token)
{
    try
    {
        // Copies the items once, so every figure below comes from the same set.
        var items = _watcherManager.Items.ToArray();
        // Takes the status of the last item, in list order, whose text contains "crash" in any
        // case; null when none does.
        var lastCrash = items.Select(item => item.Status)
            .LastOrDefault(status => !string.IsNullOrWhiteSpace(status) && status.Contains("crash", StringComparison.OrdinalIgnoreCase));
        // isDaemon is true when any watcher is running; connectedProfiles counts distinct
        // non-empty profile ids, so ids A, A, B and Guid.Empty give 2; queueDepth adds the fast
        // and slow queue counts across all items.
        return Task.FromResult(BuildResult(command, true, "Watcher status collected.", new
        {
            isDaemon = items.Any(item => item.IsRunning),
            connectedProfiles = items.Select(item => item.ExternalDataProfileId).Where(id => id != Guid.Empty).Distinct().Count(),
            queueDepth = items.Sum(item => item.QueueSnapshot.FastQueueCount + item.QueueSnapshot.SlowQueueCount),
            lastCrash,
        }));
    }
    catch (Exception ex)
    {
        _logger.Error(ex, "Realtime GetWatcherStatus execution failed. correlationId={CorrelationId}", command.CorrelationId);
        return Task.FromResult(BuildFailedResult(command, "GET_WATCHER_STATUS_FAILED", ex.Message));
    }
}

/// <summary>
/// Builds the same kind of metadata envelope that RunDryRun sends, but for one client-supplied file
/// and in a redacted form: local path fields are removed and identifier values are replaced by
/// markers before it is returned.
/// </summary>
private async Task<DaemonCommandResultEnvelopeDto> ProcessProbeFileCommandAsync(DaemonCommandEnvelopeDto command, CancellationToken token)
{
    try
    {
        // The path may come as a bare JSON string payload or as one of the PathPayloadKeys
        // properties.
        if (!TryReadPayloadString(command.Payload, PathPayloadKeys, allowScalarPayload: true, out var path) || string.IsNullOrWhiteSpace(path))
        {
            return BuildFailedResult(command, "PATH_REQUIRED", "ProbeFile requires a client-side path in the command payload.");
        }

        // File.Exists is also false for a directory or for a path that cannot be accessed, so
        // those report FILE_NOT_FOUND too.
        if (!File.Exists(path))
        {
            return BuildFailedResult(command, "FILE_NOT_FOUND", "The supplied file does not exist on this machine.");
        }

        // The profile may be null; extraction and composition then run with null pairing settings,
        // and the relative path falls back to the bare file name.
        var profile = ResolveConfiguredProfile();
        var pairing = profile?.Pairing;
        var legacyPairing = profile?.LegacyPairing;
        var activeSelectors = MetadataSourceBounds.ActiveSelectorRegistry.Create(pairing);
        var sidecarSelectors = activeSelectors?.SidecarSelectors ?? Array.Empty<ExternalDataPairingV2SelectorSettings>();
        MetadataExtractionResult extracted;
        // The active selector registry is scoped to the extraction alone and is disposed before
        // composition runs.
        using (MetadataSourceBounds.UseActiveSelectorRegistry(activeSelectors))
        {
            extracted = await _metadataSourceExtractor.TryExtractAsync(path, sidecarSelectors, token).ConfigureAwait(false);
        }
        // The size cap comes from the global settings and is handed to the composer, whose error
        // code is passed through on failure.
        var maxBytes = _appSettings.GetGlobalSettings().MaxFileMetadataJsonBytes;
        // relativePath is the path inside the profile folder, so the file block does not hold the
        // client's absolute path; bodyPath is only read for size and write time.
        var (envelope, errorCode) = ComposeCanonicalDocument(
            extracted,
            pairing,
            legacyPairing,
            maxBytes,
            relativePath: ResolveBodyRelativePath(path, profile),
            bodyPath: path,
            redactedVariant: true);
        if (envelope == null)
        {
            return BuildFailedResult(command, errorCode ?? "ENVELOPE_INVALID", "The metadata envelope could not be composed for the supplied file.");
        }
        // Both steps edit the envelope in place and must run before it is serialized below; a key
        // matched by both lists ends up removed in either order.
        StripLocalPaths(envelope);
        RedactIdentifiers(envelope);
        // Re-parses the Newtonsoft tree into a System.Text.Json node so it can sit inside the
        // JsonObject payload.
        var fileMetadataEnvelope = JsonNode.Parse(envelope.ToString(Formatting.None));
        var payload = new JsonObject
        {
            ["fileMetadataEnvelope"] = fileMetadataEnvelope,
        };
        // The label is only read from an object payload, because a bare string payload has already
        // been taken as the path.
        if (TryReadPayloadString(command.Payload, LabelPayloadKeys, allowScalarPayload: false, out var label) && !string.IsNullOrWhiteSpace(label))
        {
            payload["label"] = label;
        }
        return BuildResult(command, true, "Probe file envelope generated.", payload);
    }
    catch (Exception ex)
    {
        _logger.Error(ex, "Realtime ProbeFile execution failed. correlationId={CorrelationId}", command.CorrelationId);
        return BuildFailedResult(command, "PROBE_FILE_FAILED", ex.Message);
    }
}

/// <summary>
/// Replaces every identifier candidate value, and every metadata value under a dicom. or tiff. key,
/// with redaction markers; other metadata is kept, and missing sections are skipped.
/// </summary>
private static void RedactIdentifiers(JObject envelope)
{
    if (envelope["sourceExtractors"] is not JObject extractors)
    {
        return;
    }

    if (extractors["identifierCandidates"] is JObject candidates)
    {
        // Snapshots the properties before the loop, because the loop writes back into the same
        // object.
        foreach (var property in candidates.Properties().ToList())
        {
            candidates[property.Name] = RedactValue(property.Value);
        }
    }

    if (extractors["metadata"] is JObject metadata)
    {
        foreach (var property in metadata.Properties().ToList())
        {
            if (!IsIdentityBearingMetadataKey(property.Name))
            {
                continue;
            }
            metadata[property.Name] = RedactValue(property.Value);
        }
    }
}

/// <summary>
/// Matches by prefix including the dot, so a key that is just "dicom" is not redacted.
/// </summary>
private static bool IsIdentityBearingMetadataKey(string key)
{
    foreach (var prefix in RedactableMetadataPrefixes)
    {
        if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
    }

    return false;
}

/// <summary>
/// Recursively keeps the shape of objects and arrays, editing them in place, but turns each scalar
/// into {redacted: true, length: n}, where n is the length of its string form: the string "ABC"
/// gives 3 and the number 12345 gives 5. JSON nulls stay null, and any other token kind becomes
/// {redacted: true} without a length.
/// </summary>
private static JToken RedactValue(JToken? token)
{
    if (token is null)
    {
        return JValue.CreateNull();
    }
    if (token is JObject obj)
    {
        foreach (var property in obj.Properties().ToList())
        {
            obj[property.Name] = RedactValue(property.Value);
        }
        return obj;
    }
    if (token is JArray array)
    {
        for (var index = 0; index < array.Count; index++)
        {
            array[index] = RedactValue(array[index]);
        }
        return array;
    }
    if (token is JValue value)
    {
        if (value.Type == JTokenType.Null)
        {
            return JValue.CreateNull();
        }

        // Booleans and dates are measured by their string form too, so true, written "True", gives
        // length 4.
        var text = value.ToString();
        return new JObject
        {
            ["redacted"] = true,
            ["length"] = text.Length,
        };
    }

    return new JObject
    {
        ["redacted"] = true,
    };
}

/// <summary>
/// Composes envelopes for up to SampleLimit files from the profile folder and asks the server for a
/// pairing dry run on them; files that cannot be composed are listed as unusable instead of failing
/// the command.
/// </summary>
private async Task<DaemonCommandResultEnvelopeDto> ProcessRunDryRunCommandAsync(DaemonCommandEnvelopeDto command, CancellationToken token)
{
    try
    {
        var profile = ResolveConfiguredProfile();
        var folder = profile == null ? null : _folderResolver == null ? profile.Path : _folderResolver.Resolve(profile);
        if (profile == null || string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
        {
            return BuildFailedResult(command, "NO_PROFILE_FOLDER", "No external data profile with a readable local folder is configured.");
        }

        var pairing = profile.Pairing;
        var legacyPairing = profile.LegacyPairing;
        var activeSelectors = MetadataSourceBounds.ActiveSelectorRegistry.Create(pairing);
        var sidecarSelectors = activeSelectors?.SidecarSelectors ?? Array.Empty<ExternalDataPairingV2SelectorSettings>();
        // Detection runs here only to report filesScanned; its rules and types are not passed on.
        var detection = await Task.Run(
            () => _pairingAutoDetectService.DetectAsync(new PairingAutoDetectRequest(folder, SampleLimit, false, null), token),
            token).ConfigureAwait(false);
        var maxBytes = _appSettings.GetGlobalSettings().MaxFileMetadataJsonBytes;
        List<object> unusable;
        List<DryRunPairingFileDto> files;
        // Unlike ProbeFile, the selector registry stays active for the whole sample, composition
        // included.
        using (MetadataSourceBounds.UseActiveSelectorRegistry(activeSelectors))
        {
            (files, unusable) = await ComposeSampleAsync(folder, pairing, legacyPairing, sidecarSelectors, maxBytes, token).ConfigureAwait(false);
        }
        // An empty sample still succeeds, with an empty result list and a default summary, and the
        // server is not called.
        if (files.Count == 0)
        {
            return BuildResult(command, true, "The configured folder produced no sendable files for the dry run.", SerializePayload(new
            {
                results = Array.Empty<DryRunPairingResultDto>(),
                summary = new DryRunPairingSummaryDto(),
                filesScanned = detection.FilesScanned,
                unusable,
            }));
        }

        // The profile id is sent as IdDevice; pairing settings are sent only when they are version
        // 2, otherwise the server gets null pairing.
        var request = new PairingDryRunRequestDto
        {
            IdDevice = profile.IdExternalDataProfile,
            Pairing = pairing is { Version: 2 } ? pairing : null,
            Files = files,
        };
        // A null response gives DRY_RUN_NO_RESPONSE; an exception from the call falls to the catch
        // as RUN_DRY_RUN_FAILED.
        var response = await _apiCoreHelper.DryRunPairingAsync(request, token).ConfigureAwait(false);
        if (response == null)
        {
            return BuildFailedResult(command, "DRY_RUN_NO_RESPONSE", "The server returned no dry-run response.");
        }
        return BuildResult(command, true, "Dry run complete.", SerializePayload(new
        {
            results = response.Results,
            summary = response.Summary,
            filesScanned = detection.FilesScanned,
            unusable,
        }));
    }
    catch (Exception ex)
    {
        _logger.Error(ex, "Realtime RunDryRun execution failed. correlationId={CorrelationId}", command.CorrelationId);
        return BuildFailedResult(command, "RUN_DRY_RUN_FAILED", ex.Message);
    }
}

/// <summary>
/// Takes the first SampleLimit files under the folder, recursively, in ordinal path order after
/// dropping application artifacts, and composes an unredacted envelope for each. Unless
/// cancellation stops the loop, each file lands in one list: composed files in Files, the rest in
/// Unusable with the composer's code, or FILE_UNREADABLE when extraction or composition throws.
/// </summary>
private async Task<(List<DryRunPairingFileDto> Files, List<object> Unusable)> ComposeSampleAsync(
    string folder,
    ExternalDataPairingSettings? pairing,
    ExternalDataLegacyPairingSettings? legacyPairing,
    IReadOnlyList<ExternalDataPairingV2SelectorSettings> sidecarSelectors,
    int maxBytes,
    CancellationToken token)
{
    var paths = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
        .Where(path => !PairingFileSampler.IsApplicationArtifact(path))
        .OrderBy(path => path, StringComparer.Ordinal)
        .Take(SampleLimit)
        .ToList();

    var files = new List<DryRunPairingFileDto>(paths.Count);
    var unusable = new List<object>();
    for (var index = 0; index < paths.Count; index++)
    {
        // Checked for each file, so a cancelled dry run stops between files instead of after the
        // whole sample.
        token.ThrowIfCancellationRequested();
        var path = paths[index];
        var label = FormatSampleLabel(index, path);
        try
        {
            var extracted = await _metadataSourceExtractor.TryExtractAsync(path, sidecarSelectors, token).ConfigureAwait(false);
            // The sample label is used as relativePath, so the request carries "sample-001.ext"
            // and not the real name; the real path is only read for size and write time.
            var (envelope, composeError) = ComposeCanonicalDocument(extracted, pairing, legacyPairing, maxBytes, label, path, redactedVariant: false);
            if (envelope == null)
            {
                unusable.Add(new { displayName = label, errorCode = composeError ?? "ENVELOPE_INVALID" });
                continue;
            }
            // Each composed envelope is parsed into a System.Text.Json node for the request DTO.
            files.Add(new DryRunPairingFileDto
            {
                DisplayName = label,
                FileMetadataEnvelope = JsonNode.Parse(envelope.ToString()),
            });
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception)
        {
            unusable.Add(new { displayName = label, errorCode = "FILE_UNREADABLE" });
        }
    }

    return (files, unusable);
}

/// <summary>
/// Builds a one-based, zero-padded label with the lower-cased extension, so index 0 with "Scan.DCM"
/// gives "sample-001.dcm"; a file without an extension gets no suffix.
/// </summary>
private static string FormatSampleLabel(int index, string path)
{
    var extension = Path.GetExtension(path);
    var normalizedExtension = string.IsNullOrWhiteSpace(extension) ? string.Empty : extension.ToLowerInvariant();
    return "sample-" + (index + 1).ToString("D3", System.Globalization.CultureInfo.InvariantCulture) + normalizedExtension;
}

/// <summary>
/// Wraps the extractor output in the {"sourceExtractors": {...}} shape that the composer reads,
/// with empty sections when nothing was extracted. Warnings get the source name in brackets, so
/// source "s" and warning "w" give "[s] w", except for the source "combined", whose warnings are
/// kept as they are.
/// </summary>
private static string BuildSourceExtractorEnvelope(MetadataExtractionResult? extracted)
{
    var extractors = extracted is not null
        ? new JObject
        {
            ["identifierCandidates"] = JObject.FromObject(extracted.IdentifierCandidates),
            ["metadata"] = JObject.FromObject(extracted.Metadata),
            ["warnings"] = JArray.FromObject(extracted.SourceName == "combined" ? extracted.Warnings : extracted.Warnings.Select(warning => $"[{extracted.SourceName}] {warning}")),
        }
        : new JObject
        {
            ["identifierCandidates"] = new JObject(),
            ["metadata"] = new JObject(),
            ["warnings"] = new JArray(),
        };
    return new JObject
    {
        ["sourceExtractors"] = extractors,
    }.ToString(Formatting.None);
}


/// <summary>
/// Runs the shared composer on the extractor JSON, then stamps the result with the document kind
/// and a file block; a composer failure comes back as a null envelope with an error code,
/// defaulting to ENVELOPE_INVALID.
/// </summary>
private static (JObject? Envelope, string? ErrorCode) ComposeCanonicalDocument(
    MetadataExtractionResult? extracted,
    ExternalDataPairingSettings? pairing,
    ExternalDataLegacyPairingSettings? legacyPairing,
    int maxBytes,
    string relativePath,
    string bodyPath,
    bool redactedVariant)
{
    var composition = FileMetadataEnvelopeComposer.Compose(
        BuildSourceExtractorEnvelope(extracted),
        pairing,
        legacyPairing,
        maxBytes);
    if (!composition.IsSuccess || composition.FileMetadataJson is null)
    {
        return (null, composition.ErrorCode ?? "ENVELOPE_INVALID");
    }

    var envelope = JObject.Parse(composition.FileMetadataJson);
    // Set after composition, so these overwrite any same-named fields the composer produced.
    envelope["documentKind"] = CanonicalDocumentKind;
    envelope["file"] = BuildFileBlock(bodyPath, relativePath);
    if (redactedVariant)
    {
        // The redacted flag marks ProbeFile output; dry-run envelopes leave it out entirely
        // instead of setting it to false.
        envelope["redacted"] = true;
    }

    return (envelope, null);
}

/// <summary>
/// Size and last-write time are added only when the file exists and can be read; any error leaves
/// just relativePath.
/// </summary>
private static JObject BuildFileBlock(string bodyPath, string relativePath)
{
    var file = new JObject
    {
        ["relativePath"] = relativePath,
    };
    try
    {
        var info = new FileInfo(bodyPath);
        if (info.Exists)
        {
            file["sizeBytes"] = info.Length;
            // SpecifyKind makes sure the round-trip O format is written as UTC, ending in Z.
            file["lastWriteUtc"] = DateTime.SpecifyKind(info.LastWriteTimeUtc, DateTimeKind.Utc).ToString("O");
        }
    }
    catch
    {
    }

    return file;
}

/// <summary>
/// Gives the file's path relative to the profile folder with forward slashes, so folder C:\data and
/// file C:\data\a\b.dcm give "a/b.dcm"; a relative path starting with "..", a blank result, no
/// folder or any error gives just the file name.
/// </summary>
private string ResolveBodyRelativePath(string path, ExternalDataProfileSettings? profile)
{
    var folder = profile == null ? null : FolderOf(profile);
    if (!string.IsNullOrWhiteSpace(folder))
    {
        try
        {
            var relative = Path.GetRelativePath(folder, path).Replace('\\', '/').Trim('/');
            if (!string.IsNullOrWhiteSpace(relative) && !relative.StartsWith("..", StringComparison.Ordinal))
            {
                return relative;
            }
        }
        catch
        {
            // Fall through to the bare file name below.
        }
    }
    return Path.GetFileName(path);
}

/// <summary>
/// Removes metadata keys that name local paths, as matched by LocalPathMetadataSuffixes; the keys
/// are collected first, so nothing is removed while the same object is being enumerated.
/// </summary>
private static void StripLocalPaths(JObject envelope)
{
    if (envelope["sourceExtractors"]?["metadata"] is not JObject metadata)
    {
        return;
    }
    foreach (var key in metadata.Properties()
        .Where(property => LocalPathMetadataSuffixes.Any(suffix =>
            property.Name.EndsWith("." + suffix, StringComparison.OrdinalIgnoreCase)
            || string.Equals(property.Name, suffix, StringComparison.OrdinalIgnoreCase)))
        .Select(property => property.Name)
        .ToArray())
    {
        metadata.Remove(key);
    }
}
    /// <summary>
    /// Reads one string from a payload that may arrive as a System.Text.Json element, a Newtonsoft
    /// JObject, a dictionary or a plain string. A bare string counts only when allowScalarPayload
    /// is set, and a matching key with a blank value returns false at once instead of trying later
    /// keys.
    /// </summary>
    private static bool TryReadPayloadString(object? payload, string[] keys, bool allowScalarPayload, out string value)
    {
        value = string.Empty;
        switch (payload)
        {
            case JsonElement element when element.ValueKind == JsonValueKind.String && allowScalarPayload:
                value = element.GetString() ?? string.Empty;
                return !string.IsNullOrWhiteSpace(value);
            case JsonElement element when element.ValueKind == JsonValueKind.Object:
                foreach (var property in element.EnumerateObject())
                {
                    if (property.Value.ValueKind == JsonValueKind.String && keys.Any(key => string.Equals(property.Name, key, StringComparison.OrdinalIgnoreCase)))
                    {
                        value = property.Value.GetString() ?? string.Empty;
                        return !string.IsNullOrWhiteSpace(value);
                    }
                }
                return false;
            // Here any non-null value is accepted and turned into text with ToString, so a number
            // is read as its digits, unlike the JsonElement case, which only takes string values.
            case JObject jObject:
                foreach (var property in jObject.Properties())
                {
                    if (property.Value.Type != JTokenType.Null && keys.Any(key => string.Equals(property.Name, key, StringComparison.OrdinalIgnoreCase)))
                    {
                        value = property.Value.ToString();
                        return !string.IsNullOrWhiteSpace(value);
                    }
                }
                return false;
            // Dictionary lookup uses the dictionary's own key comparer and tries the keys in array
            // order, so whether case is ignored depends on how the dictionary was built.
            case IDictionary<string, object?> dict:
                foreach (var key in keys)
                {
                    if (dict.TryGetValue(key, out var dictValue) && dictValue != null)
                    {
                        value = dictValue.ToString() ?? string.Empty;
                        return !string.IsNullOrWhiteSpace(value);
                    }
                }
                return false;
            case string text when allowScalarPayload:
                value = text;
                return !string.IsNullOrWhiteSpace(value);
            default:
                return false;
        }
    }

/// <summary>
/// Picks the first returned profile that has a non-blank folder, else the first profile at all,
/// else null; the folder is only checked for being non-blank, not for existing on disk.
/// </summary>
private ExternalDataProfileSettings? ResolveConfiguredProfile()
{
    var profiles = _appSettings.GetExternalDataProfiles(1000).ToArray();
    return profiles.FirstOrDefault(profile => !string.IsNullOrWhiteSpace(FolderOf(profile))) ?? profiles.FirstOrDefault();
}

private string? FolderOf(ExternalDataProfileSettings profile)
{
    return _folderResolver == null ? profile.Path : _folderResolver.Resolve(profile);
}

/// <summary>
/// Builds the arguments the services use from the session, not from the payload: the correlation id
/// must parse as a Guid and becomes Id, the session user must be set, and the API URL prefers the
/// session value over the ApiCore:Url config entry. A missing token becomes an empty string instead
/// of failing here.
/// </summary>
private bool TryBuildApiCoreArgs(
        DaemonCommandEnvelopeDto command,
        out ApiCoreArgs args,
        out string error)
    {
        // A fresh instance is assigned first, so callers get a non-null args even on the failure
        // paths.
        args = new ApiCoreArgs();
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(command.CorrelationId) || !Guid.TryParse(command.CorrelationId, out _))
        {
            error = "CorrelationId must be a valid PropojkaRequest Guid.";
            return false;
        }
        var userId = _sessionStateService.UserId;
        if (userId == Guid.Empty)
        {
            error = "Session UserId is missing.";
            return false;
        }
        args = new ApiCoreArgs
        {
            Id = command.CorrelationId,
            IdUser = userId.ToString("D"),
            Url = FirstNonEmpty(_sessionStateService.ApiCoreUrl, _appConfig.Get<string>("ApiCore:Url")) ?? string.Empty,
            Auth = new ApiCoreAuth
            {
                Bt = _sessionStateService.BearerToken ?? string.Empty,
                Rt = _sessionStateService.RefreshToken ?? string.Empty,
            },
        };
        return true;
    }

    /// <summary>
    /// Builds a context shaped like a protocol activation, with the process path, "--daemon" and
    /// the URI as arguments, forced into daemon mode with no window shown.
    /// </summary>
    private static StartupContext BuildRealtimeStartupContext(
        IClassicDesktopStyleApplicationLifetime desktop,
        string protocolUri)
    {
        var request = new StartupRequest(
            [
                Environment.ProcessPath ?? "FAKE_PATH",
                "--daemon",
                protocolUri
            ],
            ActivationSource.Protocol)
        {
            ProtocolUri = protocolUri,
            ModeOverride = AppMode.Daemon,
            ShowWindow = false
        };
        return new StartupContext
        {
            Request = request,
            Mode = AppMode.Daemon,
            Desktop = desktop,
            ProtocolUri = protocolUri
        };
    }

    /// <summary>
    /// Checks the token, the id and the bearer token, then builds ProtocolUriPrefix + command token
    /// + "%20" + ProtocolArgV2DataPrefix + base64url of "id=&lt;id&gt;&amp;auth=&lt;auth JSON&gt;";
    /// the space between command and data is written already percent-encoded. Only the bearer token
    /// is required, and an empty refresh token is still serialized.
    /// </summary>
    private static bool TryBuildRealtimeProtocolUri(
        string protocolCommandToken,
        ApiCoreArgs args,
        out string protocolUri,
        out string error)
    {
        protocolUri = string.Empty;
        error = string.Empty;
        if (string.IsNullOrWhiteSpace(protocolCommandToken))
        {
            error = "Protocol command token is missing.";
            return false;
        }
        if (string.IsNullOrWhiteSpace(args.Id))
        {
            error = "ApiCoreArgs.Id is missing.";
            return false;
        }
        if (string.IsNullOrWhiteSpace(args.Auth.Bt))
        {
            error = "Bearer token is missing in ApiCoreArgs.Auth.";
            return false;
        }
        var authJson = JsonConvert.SerializeObject(args.Auth);
        var encodedAuthToken = Base64UrlEncode($"id={args.Id}&auth={authJson}");
        protocolUri = $"{ProtocolUriPrefix}{protocolCommandToken}%20{ProtocolArgV2DataPrefix}{encodedAuthToken}";
        return true;
    }

    /// <summary>
    /// Standard Base64 of the UTF-8 bytes, made URL-safe by swapping + and / for - and _ and
    /// dropping the = padding, so "a" encodes to "YQ" instead of "YQ==".
    /// </summary>
    private static string Base64UrlEncode(string value)
    {
        var bytes = Encoding.UTF8.GetBytes(value);
        return Convert.ToBase64String(bytes)
            .Replace('+', '-')
            .Replace('/', '_')
            .TrimEnd('=');
    }

    /// <summary>
    /// Returns the first argument that is not null, empty or whitespace, or null if there is none.
    /// </summary>
    private static string? FirstNonEmpty(params string?[] values)
    {
        foreach (var value in values)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
        }
        return null;
    }
    /// <summary>
    /// Serializes with Newtonsoft and re-parses into System.Text.Json, so Newtonsoft's attributes
    /// and defaults decide the resulting property names.
    /// </summary>
    private static JsonNode? SerializePayload(object value)
    {
        return JsonNode.Parse(JsonConvert.SerializeObject(value));
    }
    /// <summary>
    /// Copies the routing fields from the incoming command so the reply matches its request; a
    /// blank schema version is answered with the default, and the completion time is taken when the
    /// result is built.
    /// </summary>
    private static DaemonCommandResultEnvelopeDto BuildResult(
        DaemonCommandEnvelopeDto command,
        bool success,
        string message,
        object? payload = null)
    {
        return new DaemonCommandResultEnvelopeDto
        {
            SchemaVersion = string.IsNullOrWhiteSpace(command.SchemaVersion) ? DefaultSchemaVersion : command.SchemaVersion,
            MessageId = command.MessageId,
            CorrelationId = command.CorrelationId,
            TenantId = command.TenantId,
            CommandType = command.CommandType,
            Success = success,
            Message = message,
            Payload = payload,
            CompletedAtUtc = DateTime.UtcNow
        };
    }
    /// <summary>
    /// Failures carry no payload; the code and message are joined as "CODE: message", giving for
    /// example "PATH_REQUIRED: ProbeFile requires ...".
    /// </summary>
    private static DaemonCommandResultEnvelopeDto BuildFailedResult(
        DaemonCommandEnvelopeDto command,
        string errorCode,
        string errorMessage)
    {
        return BuildResult(command, false, $"{errorCode}: {errorMessage}");
    }
    private static DaemonCommandResultEnvelopeDto BuildNotImplementedResult(DaemonCommandEnvelopeDto command)
    {
        return BuildFailedResult(
            command,
            "NOT_IMPLEMENTED",
            $"Realtime daemon command '{command.CommandType ?? "Unknown"}' is not implemented yet.");
    }
/// <summary>
/// The command type constants below are the wire values that ResolveRoute compares against.
/// </summary>
private const string DefaultSchemaVersion = "v1";
    private const string AgentSetupCommandType = "AgentSetup";
    private const string GetCurrentConfigurationCommandType = "GetCurrentConfiguration";
    private const string EreceptNewCommandType = "EreceptNew";
    private const string EpoukazCommandType = "Epoukaz";
    private const string GetPairingPreviewCommandType = "GetPairingPreview";
    private const string GetWatcherStatusCommandType = "GetWatcherStatus";
    private const string ProbeFileCommandType = "ProbeFile";
    private const string RunDryRunCommandType = "RunDryRun";
    private const string ProtocolCommandEreceptNew = "ereceptnew";
    private const string ProtocolCommandEpoukaz = "epoukaz";
    private const string ProtocolUriPrefix = "torterex:";
    private const string ProtocolArgV2DataPrefix = "v2data=";
    private const string AbortedFinalOutcome = "Aborted";
    /// <summary>
    /// Used as the sample size for auto-detect and as the Take count for the dry-run file list, so
    /// a dry run sends at most 200 files.
    /// </summary>
    private const int SampleLimit = 200;
    /// <summary>
    /// Written as documentKind into every composed envelope, for ProbeFile and RunDryRun alike.
    /// </summary>
    private const string CanonicalDocumentKind = "propojka.fileMetadata";
}
