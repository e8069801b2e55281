/*
 * Hosts the legacy application flow inside the main view model. The constructor fills each
 * optional collaborator with a default when none is given, then starts the orchestrator's
 * initialization and start-up with itself as the lifecycle host. ExitProcessAsync tears down the
 * session, active request, runtime and bootstrap resources, then exits through the shell with code
 * 0. ProcessAgentSetupAsync prepares and claims a setup request and asks for a local root folder.
 * It then uploads the root mapping, either clears the local roots and restarts or saves the chosen
 * root, and reports the outcome through CompleteAgentSetupRequestAsync.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Platform;
using Avalonia.Threading;
using DynamicData.Binding;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using ReactiveUI;
using QuataVik.Legacy;
using QuataVik.Legacy.Fiskal;
using QuataVik.Legacy.Payment;
using QuataVik.Legacy.Sign;
using QuataVik.Legacy.Transport;
using QuataVik.Models;
using QuataVik.Models.S3;
using QuataVik.Services;
using QuataVik.Services.Runtime;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy;
using QuataVik.Services.Legacy.Fiskal;
using QuataVik.Services.Legacy.Sign;
using QuataVik.Services.Legacy.Payment;
using QuataVik.Services.Legacy.Transport;
using QuataVik.Services.Api;
using Path = System.IO.Path;
using FileInfo = System.IO.FileInfo;
using DTOTerminals = API_Shared.DTO.Terminals;

namespace QuataVik.ViewModels;

public partial class MainViewModel : ViewModelBase, ICommandExecutionContext, ILegacyAppLifecycleHost, ILegacyCommandHost, ILegacyCommandLineService
{
    private const string ProductName = "Torterex Extension";
    private const string CompanyName = "Torterex a.s.";

    /// <summary>
    /// Each of these fields is set once in the constructor, either from its argument or from a
    /// default instance.
    /// </summary>
    private readonly ILegacyApplicationShellService _applicationShellService;
    private readonly ILegacyAppSessionStore _sessionStore;
    private readonly LegacyRuntimeEnvironment _runtimeEnvironment;
    private readonly ILegacyCacheInstallationStore _legacyCacheInstallationStore;
    private readonly ILegacyTemporaryFileCoordinator _legacyTemporaryFileCoordinator;
    private readonly ILegacyRenderingService _legacyRenderingService;
    private readonly ILegacyAppOrchestrator _appOrchestrator;

    /// <summary>
    /// fileDialogService and the next five arguments go to the base class; the shell, session,
    /// runtime, cache, temporary-file, rendering and orchestrator services are stored here.
    /// </summary>
    internal MainViewModel(
        IFileDialogService fileDialogService,
        ILegacyCommandArgumentParser? commandArgumentParser = null,
        Func<ILegacyExFuncManager?>? exFuncManagerFactory = null,
        ILegacyPairingService? pairingService = null,
        ILegacyContractService? contractService = null,
        ILegacyDataParserService? dataParserService = null,
        ILegacyApplicationShellService? applicationShellService = null,
        ILegacyAppSessionStore? sessionStore = null,
        ILegacyDocumentRegistryStore? documentRegistryStore = null,
        LegacyRuntimeEnvironment? runtimeEnvironment = null,
        ILegacyCacheInstallationStore? legacyCacheInstallationStore = null,
        ILegacyTemporaryFileCoordinator? legacyTemporaryFileCoordinator = null,
        ILegacyRenderingService? legacyRenderingService = null,
        ILegacyAppOrchestrator? appOrchestrator = null)
        : base(
            fileDialogService,
            commandArgumentParser,
            exFuncManagerFactory,
            pairingService,
            contractService,
            dataParserService)
    {
        _applicationShellService = applicationShellService ?? new LegacyApplicationShellService();
        _sessionStore = sessionStore ?? new LegacyAppSessionStore();
        _runtimeEnvironment = runtimeEnvironment ?? new LegacyRuntimeEnvironment();
        // The cache store and the temporary-file coordinator are built after _runtimeEnvironment
        // because their defaults take it as an argument; placing them above that assignment would
        // pass null.
        _legacyCacheInstallationStore = legacyCacheInstallationStore ?? new LegacyCacheInstallationStore(_runtimeEnvironment);
        _legacyTemporaryFileCoordinator = legacyTemporaryFileCoordinator ?? new LegacyTemporaryFileCoordinator(_runtimeEnvironment);
        _legacyRenderingService = legacyRenderingService ?? new LegacyRenderingService();
        _appOrchestrator = appOrchestrator ?? new LegacyAppOrchestrator();

        // Both tasks are discarded, so the constructor returns without awaiting them. Start-up is
        // called once initialization reaches its first await, not after it completes. Exceptions
        // from either task are not observed here.
        _ = _appOrchestrator.InitializeAsync(this, new RoutedEventArgs());
        _ = _appOrchestrator.ProcessApplicationStartAsync(this);
    }


    /// <summary>
    /// The cleanup steps run in order inside one try block, so the first step that throws skips all
    /// later ones; the exception is logged as a warning.
    /// </summary>
    private async Task ExitProcessAsync()
    {
        try
        {
            ReleaseCurrentDeviceCacheInstallationMarker();
            _sessionStore.ClearSession();
            await _activeRequestCoordinator.AbortActiveRequestAsync("APP_EXIT_CLEANUP", "Application shutdown initiated.", CancellationToken.None).ConfigureAwait(false);
            await _propojkaRuntime.StopAsync().ConfigureAwait(false);
            _bootstrapCoordinator.Dispose();
            (_bootstrapSegmentsApi as IDisposable)?.Dispose();
            await _bootstrapSegmentsApi.DisposeAsync().ConfigureAwait(false);
            CleanupTemporaryProcessingArtifacts();
        }
        catch (Exception ex)
        {
            AppDiagnosticsLog.Warning("exit.cleanup.failed", ex: ex);
        }

        // Runs whether or not cleanup succeeded, with exit code 0 in both cases.
        _applicationShellService.Exit(0);
    }

    private async Task ProcessAgentSetupAsync(ExFunc exFunc)
    {
        // paramRequest supplies the request id, server, token, language, log switch and keep-roots
        // choice used throughout the method.
        var paramRequest = exFunc.GetParam();
        var deviceProcessInfo = exFunc.GetDeviceProcessInfo();
        var mainData = exFunc.GetData();
        var setupContext = await _deviceBootstrapService.PrepareAgentSetupRequestAsync(
            paramRequest.Id,
            deviceProcessInfo.CurrDevice,
            CancellationToken.None).ConfigureAwait(false);

        // A request aborted by the agent is only logged; the method returns without completing it
        // and without changing mode or return value.
        if (setupContext.IsAbortedByAgent)
        {
            AppDiagnosticsLog.Info(
                "agent_setup.process.aborted_by_agent",
                new
                {
                    requestId = setupContext.RequestId,
                    idDevice = setupContext.DeviceId
                });
            return;
        }

        // When the request was not claimed, the method logs a warning and returns, leaving the
        // request uncompleted.
        if (!setupContext.IsClaimed)
        {
            AppDiagnosticsLog.Warning(
                "agent_setup.process.claim_skipped",
                new
                {
                    requestId = setupContext.RequestId,
                    idDevice = setupContext.DeviceId
                });
            return;
        }

        // Captures setupContext, so every step entry carries the same request id and device id.
        void LogSetupStep(string message)
        {
            AppDiagnosticsLog.Info(
                "agent_setup.process.step",
                new
                {
                    requestId = setupContext.RequestId,
                    idDevice = setupContext.DeviceId,
                    message
                });
        }

        LogSetupStep("ilD-81 bootstrap started.");
        // Roots A (enabled) and B (disabled) produce "A:enabled, B:disabled", and a null or empty
        // array produces "none".
        var rootsLine = mainData.Ilegal81Roots is { Length: > 0 }
            ? string.Join(
                ", ",
                mainData.Ilegal81Roots.Select(item => $"{item.Id}:{(item.Enabled ? "enabled" : "disabled")}"))
            : "none";
        // The null-conditional count reports 0 for a null roots array.
        LogSetupStep($"ilD-81 roots resolved from server payload: {mainData.Ilegal81Roots?.Length ?? 0} ({rootsLine}).");

        var storageProvider = _applicationShellService.StorageProvider;
        // Without a storage provider, the request is completed as ABORTED with
        // STORAGE_DIALOG_UNAVAILABLE. This is the only exit path in the method that sets
        // ModeFlag.Error and ReturnValueFlag.ErrorSystem.
        if (storageProvider is null)
        {
            await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                setupContext,
                false,
                "Step 5/7: Platform storage dialog is not available.",
                CancellationToken.None,
                finalOutcome: "ABORTED",
                abortReasonCode: "STORAGE_DIALOG_UNAVAILABLE",
                abortMessage: "Step 5/7: Platform storage dialog is not available.").ConfigureAwait(false);

            // ShowObject is called only when the request asked for application logging.
            if (paramRequest.AppLog)
            {
                ShowObject("Platform storage dialog is not available for roots selection.", AppLanguageSet(LogFlag.SystemError));
            }

            exFunc.SetMode(ModeFlag.Error);
            exFunc.SetRetVal(ReturnValueFlag.ErrorSystem);
            return;
        }

        string? ilegalRootPath = null;
        // Everything from the folder dialog to the final completion runs in one try block, and any
        // exception is reported as FAILED by the catch below.
        try
        {
            LogSetupStep("Step 5/7: Opening local ilD-81 roots dialog.");
            var selectedPath = await _legacyBridge.BrowseFolderAsync(
                XmlLngSetItem(DialogLanguageIndex, 7)).ConfigureAwait(false);

            // A null, empty or whitespace-only path counts as a cancelled dialog and completes the
            // request as ABORTED with USER_CANCELLED_DIALOG.
            if (string.IsNullOrWhiteSpace(selectedPath))
            {
                LogSetupStep("Step 5/7: Dialog cancelled by user.");
                await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                    setupContext,
                    false,
                    "Step 5/7: Dialog was cancelled.",
                    CancellationToken.None,
                    finalOutcome: "ABORTED",
                    abortReasonCode: "USER_CANCELLED_DIALOG",
                    abortMessage: "Step 5/7: Dialog was cancelled.").ConfigureAwait(false);
                return;
            }

            // GetFullPath resolves relative segments and the trim drops a trailing separator, so
            // C:\Data\ and C:\Data\. both become C:\Data, while a drive root such as C:\ keeps its
            // separator.
            ilegalRootPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(selectedPath));
            LogSetupStep($"Step 5/7: Local ilD-81 root selected: {ilegalRootPath}");
            LogSetupStep("Step 6/7: Updating server mapping for local ilD-81 roots.");

            // The proxy and credentials for the mapping upload come from AppConfig, and the upload
            // itself is a synchronous call whose result is checked below.
            var uploadSettings = LegacyDataUploadService.BuildUploadSettings(AppConfig);
            var upload = LegacyDataUploadService.WriteInit08RunningNumberMappingsGroup(
                paramRequest.MainServer,
                BuildAuthorizationHeader(paramRequest.AppToken),
                ParseApiCore(paramRequest.MainServer),
                deviceProcessInfo.CurrDevice.Value,
                paramRequest.AppLng,
                mainData.Ilegal81Roots,
                ilegalRootPath,
                uploadSettings.UploadProxy,
                uploadSettings.UploadUserName,
                uploadSettings.UploadPassword);

            if (!upload.IsSuccess)
            {
                // A blank ErrorMessage falls back to a generic text, and either way the message
                // sent is prefixed with Step 6/7.
                var uploadError = string.IsNullOrWhiteSpace(upload.ErrorMessage)
                    ? "Upload of ilD-81 running-number mappings group failed."
                    : upload.ErrorMessage;
                // An upload failure is completed as FAILED with no abort reason, unlike the
                // ABORTED paths above, which carry a reason code.
                await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                    setupContext,
                    false,
                    $"Step 6/7: {uploadError}",
                    CancellationToken.None,
                    finalOutcome: "FAILED",
                    abortReasonCode: null,
                    abortMessage: null).ConfigureAwait(false);
                return;
            }

            LogSetupStep("Step 7/7: Completing setup request.");
            // When local roots are not kept, the saved roots are cleared, the runtime is stopped,
            // the session and active request are cleared, and a restart is requested. Otherwise
            // the normalized folder is saved as the single enabled root, with its path passed as
            // both of the first two values.
            var keepLocalIlegal81RootsOnDevice = paramRequest.KeepLocalIlegal81RootsOnDevice;
            if (!keepLocalIlegal81RootsOnDevice)
            {
                LogSetupStep("Step 1/3: Clearing local ilD-81 roots on device.");
                // Clearing the saved roots happens before the runtime is stopped and before the
                // restart is requested.
                SaveIlegal81RootsToLocalConfig([]);
                LogSetupStep("Step 2/3: Stopping propojkaWatcher for clear-local-roots request.");
                AppDiagnosticsLog.Info("agent_setup.watcher.stop.requested", new
                {
                    requestId = setupContext.RequestId,
                    idDevice = setupContext.DeviceId,
                    action = "propojkaWatcher.StopAsync"
                });
                await _propojkaRuntime.StopAsync().ConfigureAwait(false);
                LogSetupStep("Step 3/3: Requesting application relaunch.");
                _sessionStore.ClearSession();
                await _activeRequestCoordinator.AbortActiveRequestAsync("APP_RELAUNCH_REQUESTED", "Application relaunch requested.", CancellationToken.None).ConfigureAwait(false);
                _ = _propojkaRuntime.StopAsync().ConfigureAwait(false);
                _bootstrapCoordinator.Dispose();
                (_bootstrapSegmentsApi as IDisposable)?.Dispose();
                _ = _bootstrapSegmentsApi.DisposeAsync().ConfigureAwait(false);
                // This call comes before the SUCCEEDED completion below, so that completion runs
                // only if TryRestartCurrentProcess returns.
                _applicationShellService.TryRestartCurrentProcess();
            }
            else
            {
                SaveIlegal81RootsToLocalConfig([new Ilegal81Root(ilegalRootPath, ilegalRootPath, true)]);
            }

            // Both branches reach this call, which reports SUCCEEDED with no abort reason.
            await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                setupContext,
                true,
                "Step 7/7: OK.",
                CancellationToken.None,
                finalOutcome: "SUCCEEDED",
                abortReasonCode: null,
                abortMessage: null).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // The resolved reason is both logged as reportedReasonCode and sent in the completion
            // message.
            var reportedReason = ResolveAgentSetupFailureReason(ex);
            AppDiagnosticsLog.Error(
                "agent_setup.process.failed",
                ex: ex,
                context: new
                {
                    requestId = setupContext.RequestId,
                    idDevice = setupContext.DeviceId,
                    reportedReasonCode = reportedReason
                });
            // One handler covers the whole try block, so the message prefix names two steps
            // instead of one.
            await _deviceBootstrapService.CompleteAgentSetupRequestAsync(
                setupContext,
                false,
                $"Step 6/7 or Step 7/7: {reportedReason}",
                CancellationToken.None,
                finalOutcome: "FAILED",
                abortReasonCode: null,
                abortMessage: null).ConfigureAwait(false);
            // On this path the message is shown only with AppLog set, and mode and return value
            // stay unchanged, unlike the missing-storage path.
            if (paramRequest.AppLog)
            {
                ShowObject($"Can not complete ilD-81 roots setup: {reportedReason}", AppLanguageSet(LogFlag.SystemError));
            }
        }
    }

}
