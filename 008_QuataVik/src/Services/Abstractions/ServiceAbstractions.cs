/*
 * Declares the application's service contracts for request coordination, configuration,
 * diagnostics, audit publishing, authentication, content probing and HTTP clients. Register and
 * Clear bracket a request on the coordinator, and AbortActiveRequestAsync takes a reason code and
 * a message. MainViewModel calls AbortActiveRequestAsync with APP_EXIT_CLEANUP or
 * APP_RELAUNCH_REQUESTED before shutdown or restart.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Api;
using QuataVik.Services.Diagnostics;
using QuataVik.ViewModels;

namespace QuataVik.Services.Abstractions;

public interface IActivePropojkaRequestCoordinator
{
    void Register(ActivePropojkaRequest request);
    void Clear(Guid requestId);
    Task<bool> AbortActiveRequestAsync(string abortReasonCode, string abortMessage, CancellationToken cancellationToken);
}

internal interface IAgentSetupRestartSignal
{
    void RequestRestart();
    bool TryConsumeRestartRequest();
}

/// <summary>
/// Get&lt;T&gt; reads back values stored as object by Set; SerializeToJsonDictionary returns the
/// same nested-dictionary shape that DynamicJsonDictionaryExtractor.Serialize builds.
/// </summary>
public interface IAppConfig
{
    void Set(string key, object value);
    T Get<T>(string key);
    IDictionary<string, object> SerializeToJsonDictionary();
    void SetGlobalSettings(PropojkaGlobalSettingsDto settings);
    void SetDeviceSettings(PropojkaDeviceSettingsDto settings);
    void SetExternalDataProfiles(IEnumerable<ExternalDataProfile> profiles, X509Certificate2 cert, string publicCert);
}

public interface IAppDiagnostics
{
    AppDiagnostics.Info Collect();
}

/// <summary>
/// RequestPublish is a synchronous void call, while PublishNowAsync can be awaited and reports
/// success as a bool.
/// </summary>
public interface IAuditSnapshotPublisher
{
    void RequestPublish();
    Task<bool> PublishNowAsync(CancellationToken token);
}

public interface IAuthBootstrapService
{
    void ConfigureSession(Guid idUser, string apiCoreUrl, string bearerToken, string refreshToken, SessionSlot slot, bool persistToRegistry);
}

/// <summary>
/// Only the root is required; the scan settings, cancellation and a nullable sample limit all have
/// defaults.
/// </summary>
public interface IContentTreeProbe
{
    Task<ContentTreeResult> ProbeAsync(
        string root,
        PairingScanSettings? settings = null,
        CancellationToken cancellationToken = default,
        int? sampleLimit = null);
}

public interface ICredentialAuthApiClient
{
    Task<CredentialAuthResult> SignInWithCredentialsAsync(
        string apiCoreUrl,
        string email,
        string password,
        CancellationToken cancellationToken = default);
}

internal interface IHttpClientProvider
{
    HttpClient CreateDefault();
    HttpClient CreateInsecure();
}

public interface ILegacyBridge
{
    MainViewModel CreateMainViewModel();
    IUpdaterService UpdaterService { get; }
    IAppConfig AppConfig { get; }
}

public interface ILegacyCommandHost
{
    Task RunCommandFromArgumentAsync(string argument);
}
