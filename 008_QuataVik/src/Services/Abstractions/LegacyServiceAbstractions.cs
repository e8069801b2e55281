/*
 * Declares the service contracts behind the legacy application flow: startup and exit,
 * command-line and data parsing, authentication, per-feature API clients and device bootstrap
 * requests. Each orchestrator method takes the lifecycle host as an argument, and the host mirrors
 * those methods with Core-suffixed counterparts; MainViewModel implements the host and passes
 * itself. Parsing methods take the shared Data and process-info values by ref, fill them in place
 * and report success as a bool. Device requests come as Prepare and Complete pairs that bracket
 * the work done between them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Interactivity;
using QuataVik.Legacy;
using QuataVik.Services.Legacy.Abstractions;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Each member matches an ILegacyAppOrchestrator method with the same stem; ExitCoreAsync receives
/// the same mode, status-check flag, language and data that ExitAsync is given.
/// </summary>
internal interface ILegacyAppLifecycleHost
{
    Task InitCoreAsync(RoutedEventArgs args);
    Task ProcessApplicationStartCoreAsync();
    Task ExitCoreAsync(bool errorInitExit, ModeFlag mode, bool checkStatus, string language, object data);
    Task ExitSimpleCoreAsync(bool errorInitExit = false);
}

/// <summary>
/// MainViewModel's constructor starts InitializeAsync and then ProcessApplicationStartAsync without
/// awaiting either of them.
/// </summary>
internal interface ILegacyAppOrchestrator
{
    Task InitializeAsync(ILegacyAppLifecycleHost host, RoutedEventArgs args);
    Task ProcessApplicationStartAsync(ILegacyAppLifecycleHost host);
    Task ExitAsync(ILegacyAppLifecycleHost host, bool errorInitExit, ModeFlag mode, bool checkStatus, string language, object data);
    Task ExitSimpleAsync(ILegacyAppLifecycleHost host, bool errorInitExit = false);
}

internal interface ILegacyAuthApiClient
{
    /// <summary>
    /// The result pairs a success flag with a token that may be null.
    /// </summary>
    Task<(bool Success, JsonWebToken? Token)> JsAuthAsync(string mainServer, string authTokenType, string authToken, Guid idUser);
}

/// <summary>
/// Reports errors through an out ReturnValueFlag and returns the server and language as out values,
/// so callers need not assign them beforehand.
/// </summary>
internal interface ILegacyCommandArgumentParser
{
    bool TryProcessCommandLine(string[] args, ref Data mainData, out ReturnValueFlag error);
    bool TryGetMainParameters(ref Data mainData, out string mainServer, out string language);
}

/// <summary>
/// Unlike ILegacyCommandArgumentParser, the error is read from LastError after the call, and the
/// server and language are ref parameters, so the caller must assign both variables before calling.
/// </summary>
internal interface ILegacyCommandLineService
{
    ReturnValueFlag LastError { get; }
    bool TryProcessCommandLine(string[] args, ref Data mainData);
    bool TryGetMainParameters(ref Data mainData, ref string mainServer, ref string language);
}

/// <summary>
/// Has the same three operations as ILegacyCsszApiService, and each takes the gateway and the
/// process info together with a request or response object.
/// </summary>
internal interface ILegacyCsszApiClient
{
    Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, CSSZePodaniReadDataResponse response);
    Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, UpdateCSSZePodaniRequest request);
    Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, SignatureSettings settings);
}

internal interface ILegacyCsszApiService
{
    Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, UpdateCSSZePodaniRequest request);
    Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, CSSZePodaniReadDataResponse response);
    Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, SignatureSettings settings);
}

/// <summary>
/// The handler receives the feature work as delegates (revealing the window, updating the request,
/// processing and viewing certificate info) and returns one OperationResult for the whole flow.
/// </summary>
internal interface ILegacyCsszFlowHandler
{
    Task<OperationResult> ProcessAsync(
        CSSZePodaniProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<CSSZePodaniProcessInfo, UpdateCSSZePodaniRequest, Task<OperationResult>> updateCsszRequestAsync,
        Func<CSSZePodaniProcessInfo, Task<bool>> processAsync,
        Func<CSSZePodaniProcessInfo, Task<bool>> viewCertificateInfoAsync);
}

/// <summary>
/// Reads the server and language from raw data text instead of from a Data value.
/// </summary>
internal interface ILegacyDataEnvelopeParser
{
    bool TryGetMainParameters(string dataText, out string mainServer, out string language);
}

/// <summary>
/// Each method parses one feature: it takes the ExFunc, the shared Data and the XmlData by ref, and
/// fills that feature's process-info value in place.
/// </summary>
internal interface ILegacyDataParserService
{
    bool TryParseDevice(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref DeviceProcessInfo processInfo);
    bool TryParseSign(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref SignProcessInfo processInfo);
    bool TryParsePrescription(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref PrescriptionProcessInfo processInfo);
    bool TryParseEpoukaz(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref EpoukazProcessInfo processInfo);
    bool TryParsePayment(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref PaymentProcessInfo processInfo);
    bool TryParsePos(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref PosProcessInfo processInfo);
    bool TryParseCssz(ExFunc exFunc, ref Data mainData, ref XmlData xmlSet, ref CSSZePodaniProcessInfo processInfo);
}

/// <summary>
/// There are three Prepare/Complete pairs: agent setup, current configuration and propojka command.
/// Each Complete call takes optional finalOutcome, abortReasonCode and abortMessage.
/// ProcessAgentSetupAsync passes ABORTED with a reason code, FAILED with no reason, or SUCCEEDED.
/// </summary>
internal interface ILegacyDeviceBootstrapService
{
    Task<Guid?> EnsureDeviceIdAsync(CancellationToken token);
    Task LoadAndStoreSettingsForDeviceAsync(Guid? deviceId, CancellationToken token);
    void LogAppConfigSnapshot();
    /// <summary>
    /// The request id arrives as a raw string and the device id may be null; MainViewModel passes
    /// the request parameter's Id and the current device.
    /// </summary>
    Task<AgentSetupRequestContext> PrepareAgentSetupRequestAsync(string requestIdRaw, Guid? deviceId, CancellationToken token);

    Task<bool> CompleteAgentSetupRequestAsync(
        AgentSetupRequestContext context,
        bool success,
        string message,
        CancellationToken token,
        string? finalOutcome = null,
        string? abortReasonCode = null,
        string? abortMessage = null);

    Task<CurrentConfigurationRequestContext> PrepareCurrentConfigurationRequestAsync(string requestIdRaw, Guid? deviceId, CancellationToken token);

    Task<bool> CompleteCurrentConfigurationRequestAsync(
        CurrentConfigurationRequestContext context,
        bool success,
        string message,
        API_Shared.DTO.Propojka.GetCurrentConfigurationSnapshotDto snapshot,
        CancellationToken token,
        string? finalOutcome = null,
        string? abortReasonCode = null,
        string? abortMessage = null);

    /// <summary>
    /// Besides the request id and device, the caller supplies an endpoint for the context to fall
    /// back on.
    /// </summary>
    Task<PropojkaCommandRequestContext> PreparePropojkaCommandRequestAsync(
        string requestIdRaw,
        Guid? deviceId,
        string fallbackCompleteEndpoint,
        CancellationToken token);

    /// <summary>
    /// The payload is sent under the caller-chosen property name, so one method serves several
    /// command result shapes.
    /// </summary>
    Task<bool> CompletePropojkaCommandRequestAsync(
        PropojkaCommandRequestContext context,
        bool success,
        string message,
        string payloadPropertyName,
        object payload,
        CancellationToken token,
        string? finalOutcome = null,
        string? abortReasonCode = null,
        string? abortMessage = null);
}

/// <summary>
/// DeviceProcessInfo is passed by ref so that preparation can change the caller's value.
/// </summary>
internal interface ILegacyDeviceExecutionPreparationService
{
    void Prepare(ExFunc exFunc, ref DeviceProcessInfo deviceProcessInfo);
}

/// <summary>
/// Mirrors ILegacyCsszApiClient with Epoukaz process-info, response and request types.
/// </summary>
internal interface ILegacyEpoukazApiClient
{
    Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, EpoukazReadDataResponse response);
    Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, UpdateEpoukazRequest request);
    Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, SignatureSettings settings);
}
