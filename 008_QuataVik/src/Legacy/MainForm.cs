using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using MsBox.Avalonia;
using Newtonsoft.Json;
using NLog;
using Velopack;
using QuataVik.Models;
using QuataVik.NewExtLogic;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy;
using QuataVik.Services.Legacy.Domain;
using QuataVik.Services.Logging;
using QuataVik.Services.Runtime;
using QuataVik.Services.Startup;
using QuataVik.Services.UI;
using QuataVik.ViewModels;
using QuataVik.Views;

namespace QuataVik.Legacy;

/// <summary>
/// Window that hosts the legacy command flows: it parses the activation arguments, initializes the
/// helper objects, runs one mode at a time and exposes itself to the orchestrators through the host
/// interfaces listed here.
/// </summary>
public class MainForm : Window, ILegacyCommandHost, ILegacyEpoukazRuntimeHost, ILegacyAppLifecycleHost, ILegacyShutdownHost, ILegacyModeHost, ILegacyModeOrchestratorHost, ILegacyMainServerProvider, ILegacyPrescriptionRuntimeHost
{
    private Avalonia.Media.FontFamily _font = new Avalonia.Media.FontFamily("Arial");
    private ProgressBar _pbMain = new ProgressBar();
    private FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private Data _mainData = new();
    private delegate void ExitPrgCallback(bool bErrorInitExit, ModeFlag mFlg, bool checkStatus, string lng, object? data = null);
    private delegate Avalonia.Controls.ListBox GetItem(Avalonia.Controls.ListBox lstview, int index);
    private delegate bool LegacyParseDelegate<TProcessInfo>(ref Data mainData, ref XmlData xmlData, ref TProcessInfo processInfo);
    private delegate void SetDataCallback(string text, System.Drawing.Color? foreColor, Avalonia.Media.FontFamily font);
    private delegate void UpdateDataCallback(ListBoxItem item, string text);
    private sealed record TokenCertificateDiagnostic(string Line, bool HasPrivateKey);
    /// <summary>
    /// Sequential Unicode layout read over the native key-provider property buffer; only
    /// ProviderNamePointer is read, so field order and sizes must not change or that pointer is
    /// read from the wrong offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct CryptKeyProvInfoRaw
    {
        internal IntPtr ContainerNamePointer;
        internal IntPtr ProviderNamePointer;
        internal uint ProviderType;
        internal uint Flags;
        internal uint ProviderParamCount;
        internal IntPtr ProviderParamsPointer;
        internal uint KeySpecification;
    }
    private IProgress<int>? progress;
    /// <summary>
    /// Upper bound on characters per log row; SplitForLogWidth also applies LogItemTextMaxWidth, so
    /// a row is cut by whichever limit is reached first.
    /// </summary>
    private const int LogItemMaxCharacters = 69;
    private const double LogItemTextMaxWidth = 484d;
    private bool _skipStartupModeExecutionForManualDispatch;
    /// <summary>
    /// Holds an ISO 8601 ("O") UTC instant; until that instant the footer stays compact. It is
    /// written by SetCompactStatsOverride.
    /// </summary>
    private const string CompactStatsOverrideUntilUtcKey = "Local:Ui:ForceCompactFooterStatsUntilUtc";
    /// <summary>
    /// Shown as the device name when a certificate has neither a provider name nor a friendly name.
    /// </summary>
    private const string CheckCertificateStoreDeviceName = @"CURRENT_USER\MY";
    private const string SummaryResourceKey = "CHECK_TOKEN_DIAGNOSTICS_SUMMARY";
    private const string SummaryNoneFoundResourceKey = "CHECK_TOKEN_DIAGNOSTICS_NONE_FOUND";
    private const string DiagnosticsErrorResourceKey = "CHECK_TOKEN_DIAGNOSTICS_ERROR";
    /// <summary>
    /// Fallback format with three slots, filled in order: total, ready, not ready. A localized
    /// resource must keep the same order.
    /// </summary>
    private const string SummaryFallback = "Tokenové certifikáty: nalezeno {0}, připraveno {1}, nepřipraveno {2}.";
    private const string SummaryNoneFoundFallback = "Nebyly nalezeny žádné tokenové/smart-card certifikáty.";
    private const string DiagnosticsErrorFallback = "Diagnostiku tokenových certifikátů se nepodařilo načíst.";
    /// <summary>
    /// Held while the check runs, so a slow store scan keeps the compact footer; the finally block
    /// replaces it with the shorter hold afterwards.
    /// </summary>
    private static readonly TimeSpan CompactStatsHoldDuringCheck = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan CompactStatsHoldAfterCheck = TimeSpan.FromMilliseconds(2500);
    /// <summary>
    /// Maximum time a URI command waits for startup init; after it the command is dropped with an
    /// error message.
    /// </summary>
    private static readonly TimeSpan ManualCommandInitWaitTimeout = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Matched as case-insensitive substrings of the CSP/KSP provider name. A provider that matches
    /// none of these is left out of the token diagnostics.
    /// </summary>
    private static readonly string[] TokenProviderNameFragments =
    [
        "smart card",
        "scard",
        "token",
        "etoken",
        "safenet",
        "gemalto",
        "yubikey",
        "yubi",
        "rutoken",
        "idprime",
        "bit4id"
    ];
    private readonly ILegacyBridge? _legacyBridge;
    private readonly IAppDiagnostics? _appDiagnostics;
    private readonly IAppSettings? _appSettings;
    private readonly ILegacyOptions? _legacyOptions;
    private readonly IActivationContext? _activationContext;
    private readonly ILegacySessionRuntimeState? _legacySessionState;
    private readonly IUiVisibilityService? _uiVisibilityService;
    private readonly ILegacyDeviceBootstrapService? _legacyDeviceBootstrapService;
    private readonly ILegacyScheduler? _legacyScheduler;
    private readonly ILegacyExFuncAdapter? _legacyExFuncAdapter;
    private readonly ILegacyDeviceExecutionPreparationService? _deviceExecutionPreparationService;
    private readonly ILegacyModeOrchestrator? _modeOrchestrator;
    private readonly ILegacySessionStartupOrchestrator? _sessionStartupOrchestrator;
    private readonly ICommandExecutionContext? _commandContext;
    private readonly IProcessRunner? _processRunner;
    private readonly IAgentSetupRestartSignal? _agentSetupRestartSignal;
    private readonly ILegacyPaymentApiService? _paymentApiService;
    private readonly ILegacyPosApiService? _posApiService;
    private readonly ILegacyCsszApiService? _csszApiService;
    private readonly ILegacyPrescriptionApiService? _prescriptionApiService;
    private readonly ILegacyEpoukazApiService? _epoukazApiService;
    private readonly ILegacySignApiService? _signApiService;
    private readonly ILegacySignProcessExecutor? _signProcessExecutor;
    private readonly ILegacyPrescriptionProcessExecutor? _prescriptionProcessExecutor;
    private readonly ILegacyEpoukazProcessExecutor? _epoukazProcessExecutor;
    private readonly ILegacyRuntimeState? _legacyRuntimeState;
    private readonly LegacyFlowHandlers? _flowHandlers;
    private readonly ILegacyShutdownOrchestrator? _shutdownOrchestrator;
    private readonly ILegacyAppOrchestrator? _appOrchestrator;
    private readonly ILegacyCommandLineService? _commandLineService;
    private readonly ILegacyProcessStartupPipeline? _processStartupPipeline;
    private readonly ILegacyDataParserService? _dataParserService;
    private readonly ILegacyLocalizationService? _localizationService;
    private readonly ILegacyMainFormObjectFactory? _mainFormObjectFactory;
    /// <summary>
    /// Maps a bool to an OperationResult, using the same code as the error message on failure.
    /// </summary>
    private static QuataVik.Services.Runtime.OperationResult ToResult(bool success, string code)
    {
        return success
            ? QuataVik.Services.Runtime.OperationResult.Ok(code)
            : QuataVik.Services.Runtime.OperationResult.Fail(code, code);
    }
    /// <summary>
    /// The "Result" variants are the ones passed into flow handlers; the bool variants just unwrap
    /// Success for older callers.
    /// </summary>
    internal async Task<QuataVik.Services.Runtime.OperationResult> UpdatePaymentRequestResultAsync(
        PaymentProcessInfo processInfo,
        UpdatePaymentTerminalRequest request,
        UpdatePaymentTerminalResponse response)
    {
        // The null-forgiving operator assumes the window was built with dependencies; the
        // parameterless constructor leaves this field null and the call would throw.
        var success = await _paymentApiService!.UpdatePaymentRequestAsync(this.NetFunc, processInfo, request, response);
        return ToResult(success, "PAYMENT_REQUEST_UPDATE");
    }
    internal async Task<bool> UpdatePaymentRequestAsync(
        PaymentProcessInfo processInfo,
        UpdatePaymentTerminalRequest request,
        UpdatePaymentTerminalResponse response)
    {
        var result = await UpdatePaymentRequestResultAsync(processInfo, request, response);
        return result.Success;
    }
    internal async Task<QuataVik.Services.Runtime.OperationResult> UpdatePosRequestResultAsync(
        PosProcessInfo processInfo,
        UpdatePosRequest request,
        UpdatePosResponse response)
    {
        var success = await _paymentApiService!.UpdatePosRequestAsync(this.NetFunc, processInfo, request, response);
        return ToResult(success, "POS_REQUEST_UPDATE");
    }
    internal async Task<bool> UpdatePosRequestAsync(
        PosProcessInfo processInfo,
        UpdatePosRequest request,
        UpdatePosResponse response)
    {
        var result = await UpdatePosRequestResultAsync(processInfo, request, response);
        return result.Success;
    }
    internal Task<bool> GetPosRequestDataAsync(
        PosProcessInfo processInfo,
        GetRequestDataRequest request,
        GetRequestDataResponse response)
    {
        return _posApiService!.GetRequestDataAsync(this.NetFunc, processInfo, request, response);
    }
    internal async Task<bool> UpdateCsszRequestAsync(
        CSSZePodaniProcessInfo processInfo,
        UpdateCSSZePodaniRequest request)
    {
        var result = await UpdateCsszRequestResultAsync(processInfo, request);
        return result.Success;
    }
    internal async Task<QuataVik.Services.Runtime.OperationResult> UpdateCsszRequestResultAsync(
        CSSZePodaniProcessInfo processInfo,
        UpdateCSSZePodaniRequest request)
    {
        var success = await _csszApiService!.UpdateRequestAsync(this.NetFunc, processInfo, request);
        return ToResult(success, "CSSZ_REQUEST_UPDATE");
    }
    internal Task<bool> ReadCsszDataAsync(CSSZePodaniProcessInfo processInfo, CSSZePodaniReadDataResponse response)
    {
        return _csszApiService!.ReadDataAsync(this.NetFunc, processInfo, response);
    }
    internal Task<bool> SaveCsszSignatureSettingsAsync(CSSZePodaniProcessInfo processInfo, SignatureSettings settings)
    {
        return _csszApiService!.SaveSignatureSettingsAsync(this.NetFunc, processInfo, settings);
    }
    internal Task<bool> ReadPrescriptionDataAsync(PrescriptionProcessInfo processInfo, PrescriptionReadDataResponse response)
    {
        return _prescriptionApiService!.ReadDataAsync(this.NetFunc, processInfo, response);
    }
    internal Task<bool> UpdatePrescriptionRequestAsync(PrescriptionProcessInfo processInfo, UpdatePrescriptionRequest request)
    {
        return _prescriptionApiService!.UpdateRequestAsync(this.NetFunc, processInfo, request);
    }
    internal Task<bool> SavePrescriptionSignatureSettingsAsync(PrescriptionProcessInfo processInfo, SignatureSettings settings)
    {
        return _prescriptionApiService!.SaveSignatureSettingsAsync(this.NetFunc, processInfo, settings);
    }
    internal Task<bool> ReadEpoukazDataAsync(EpoukazProcessInfo processInfo, EpoukazReadDataResponse response)
    {
        return _epoukazApiService!.ReadDataAsync(this.NetFunc, processInfo, response);
    }
    internal Task<bool> UpdateEpoukazRequestAsync(EpoukazProcessInfo processInfo, UpdateEpoukazRequest request)
    {
        return _epoukazApiService!.UpdateRequestAsync(this.NetFunc, processInfo, request);
    }
    internal Task<bool> SaveEpoukazSignatureSettingsAsync(EpoukazProcessInfo processInfo, SignatureSettings settings)
    {
        return _epoukazApiService!.SaveSignatureSettingsAsync(this.NetFunc, processInfo, settings);
    }
    internal Task<bool> GetSignatureIdListAsync(SignProcessInfo processInfo, List<SignatureRequest> requests)
    {
        return _signApiService!.GetSignatureIdListAsync(this.NetFunc, processInfo, requests);
    }
    internal Task<(bool Success, byte[]? Data)> ReadSignDataAsync(Guid idOwner, Guid idDocument, SignProcessInfo processInfo, byte[] data)
    {
        return _signApiService!.ReadDataAsync(this.NetFunc, idOwner, idDocument, processInfo, data);
    }
    internal Task<(bool Success, Guid FileId)> SaveSignDataAsync(Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo processInfo, byte[] outputData, Guid idFile)
    {
        return _signApiService!.SaveDataAsync(this.NetFunc, idOwner, idDocument, idMaster, processInfo, outputData, idFile);
    }
    internal Task<(bool Success, Guid FileId)> SaveSignContractDataAsync(Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo processInfo, byte[] outputData, Guid idFile)
    {
        return _signApiService!.SaveContractDataAsync(this.NetFunc, idOwner, idCompany, idRequest, idDocument, idMaster, processInfo, outputData, idFile);
    }
    internal Task<bool> SetSignRequestStateAsync(Guid idRequest, SignProcessInfo processInfo, RequestState requestState)
    {
        return _signApiService!.SetRequestStateAsync(this.NetFunc, idRequest, processInfo, requestState);
    }
    internal Task<bool> AddSignTagAsync(Guid idFile, string[] tagCodes, SignProcessInfo processInfo)
    {
        return _signApiService!.AddTagAsync(this.NetFunc, idFile, tagCodes, processInfo);
    }
    internal Task<bool> SaveSignSignatureSettingsAsync(SignProcessInfo processInfo, SignatureSettings settings)
    {
        return _signApiService!.SaveSignatureSettingsAsync(this.NetFunc, processInfo, settings);
    }
    /// <summary>
    /// Blank addresses are ignored so that the last good value is not overwritten.
    /// </summary>
    internal void SetAuditSnapshotTerminalLastIp(string ipAddress)
    {
        if (string.IsNullOrWhiteSpace(ipAddress))
        {
            return;
        }

        // Audit writes are best effort: a failure is logged at debug level and never stops the
        // caller.
        CaptureAudit(
            () =>
            {
                RuntimeConfig.Set("Audit:Snapshot:Terminal:LastIpUsed", ipAddress.Trim());
                RequestAuditSnapshotPublish();
            },
            "Failed to update audit snapshot terminal IP.");
    }
    internal void SetAuditSnapshotCertificate(X509Certificate2 certificate)
    {
        if (certificate is null)
        {
            return;
        }

        CaptureAudit(
            () =>
            {
                // Both bounds are turned into UTC before they are compared with UtcNow, so the
                // local time-zone offset cannot shift the validity window.
                var nowUtc = DateTime.UtcNow;
                var certNotBeforeUtc = certificate.NotBefore.Kind == DateTimeKind.Utc
                    ? certificate.NotBefore
                    : certificate.NotBefore.ToUniversalTime();
                var certNotAfterUtc = certificate.NotAfter.Kind == DateTimeKind.Utc
                    ? certificate.NotAfter
                    : certificate.NotAfter.ToUniversalTime();
                // A certificate counts as usable only when it has a private key and NotBefore <=
                // now < NotAfter, with the upper bound exclusive.
                var usable = certificate.HasPrivateKey && nowUtc >= certNotBeforeUtc && nowUtc < certNotAfterUtc;

                RuntimeConfig.Set("Audit:Snapshot:PrivateCertificate:ExpirationUtc", certNotAfterUtc);
                RuntimeConfig.Set("Audit:Snapshot:PrivateCertificate:Usable", usable);
                RuntimeConfig.Set("Audit:Snapshot:PrivateCertificate:Thumbprint", certificate.Thumbprint ?? string.Empty);
                // Uses the subject simple name when the friendly name is blank.
                var friendlyName = string.IsNullOrWhiteSpace(certificate.FriendlyName)
                    ? certificate.GetNameInfo(X509NameType.SimpleName, false)
                    : certificate.FriendlyName;
                RuntimeConfig.Set("Audit:Snapshot:PrivateCertificate:Name", friendlyName ?? string.Empty);
                RequestAuditSnapshotPublish();
            },
            "Failed to update audit snapshot certificate state.");
    }
    /// <summary>
    /// The counts stay null when a report is written from the exception path, so the audit cannot
    /// tell "unknown" apart from zero.
    /// </summary>
    internal void SetAuditSnapshotCheckReport(
        DateTime checkedAtUtc,
        string status,
        string summary,
        int? totalCount = null,
        int? readyCount = null,
        int? notReadyCount = null)
    {
        CaptureAudit(
            () =>
            {
                RuntimeConfig.Set(
                    "Audit:Snapshot:Check:Report:CheckedAtUtc",
                    checkedAtUtc.Kind == DateTimeKind.Utc ? checkedAtUtc : checkedAtUtc.ToUniversalTime());
                RuntimeConfig.Set(
                    "Audit:Snapshot:Check:Report:Status",
                    string.IsNullOrWhiteSpace(status) ? string.Empty : status.Trim());
                RuntimeConfig.Set(
                    "Audit:Snapshot:Check:Report:Summary",
                    string.IsNullOrWhiteSpace(summary) ? string.Empty : summary.Trim());
                RuntimeConfig.Set("Audit:Snapshot:Check:Report:TotalCount", totalCount);
                RuntimeConfig.Set("Audit:Snapshot:Check:Report:ReadyCount", readyCount);
                RuntimeConfig.Set("Audit:Snapshot:Check:Report:NotReadyCount", notReadyCount);
                RequestAuditSnapshotPublish();
            },
            "Failed to update audit snapshot check report.");
    }
    /// <summary>
    /// Does nothing when the app or the publisher service cannot be resolved, for example outside
    /// the running application.
    /// </summary>
    internal void RequestAuditSnapshotPublish()
    {
        if (Avalonia.Application.Current is QuataVik.App app
            && app.Services.GetService(typeof(IAuditSnapshotPublisher)) is IAuditSnapshotPublisher auditSnapshotPublisher)
        {
            auditSnapshotPublisher.RequestPublish();
        }
    }
    private void CaptureAudit(Action action, string errorMessage)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            logger.Debug(ex, errorMessage);
        }
    }

    /// <summary>
    /// Writes one log line per token certificate, then a summary line, then an audit report whose
    /// status is none_found, error (at least one certificate not ready) or ok.
    /// </summary>
    internal async Task RunCheckCertificateDiagnosticsAsync()
    {
        SetCompactStatsOverride(CompactStatsHoldDuringCheck);
        try
        {
            string summaryLine;
            try
            {
                var diagnostics = GetTokenCertificateDiagnostics();
                var readyCount = 0;
                // Each line is appended in turn and awaited, so the lines appear in the same order
                // as the certificate list, which is sorted by common name.
                foreach (var diagnostic in diagnostics)
                {
                    if (diagnostic.HasPrivateKey)
                    {
                        readyCount++;
                    }

                    var lineSeverity = diagnostic.HasPrivateKey
                        ? LogItemSeverity.Success
                        : LogItemSeverity.Error;
                    await AppendUiLogLineAsync(diagnostic.Line, lineSeverity);
                }

                // Example: 3 found with 2 ready gives notReady 1, so the status is "error" and the
                // summary is shown in red.
                var notReadyCount = diagnostics.Count - readyCount;
                summaryLine = BuildSummaryLine(diagnostics.Count, readyCount, notReadyCount);
                var summarySeverity = ResolveSummarySeverity(diagnostics.Count, notReadyCount);
                await AppendUiLogLineAsync(summaryLine, summarySeverity);
                var reportStatus = diagnostics.Count == 0
                    ? "none_found"
                    : notReadyCount > 0
                        ? "error"
                        : "ok";
                SetAuditSnapshotCheckReport(
                    DateTime.UtcNow,
                    reportStatus,
                    summaryLine,
                    diagnostics.Count,
                    readyCount,
                    notReadyCount);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "RunCheckCertificateDiagnosticsAsync failed.");
                summaryLine = GetResourceString(DiagnosticsErrorResourceKey, DiagnosticsErrorFallback);
                await AppendUiLogLineAsync(summaryLine, LogItemSeverity.Error);
                SetAuditSnapshotCheckReport(
                    DateTime.UtcNow,
                    "error",
                    summaryLine);
            }
        }
        finally
        {
            // Runs on both the success and the failure path, so the 30-second hold always shrinks
            // to the short post-check hold.
            SetCompactStatsOverride(CompactStatsHoldAfterCheck);
        }
    }

    private void SetCompactStatsOverride(TimeSpan hold)
    {
        var untilUtc = DateTimeOffset.UtcNow.Add(hold);
        RuntimeConfig.Set(
            CompactStatsOverrideUntilUtcKey,
            untilUtc.ToString("O", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// No certificates gives a separate message instead of "found 0".
    /// </summary>
    private static string BuildSummaryLine(int totalCount, int readyCount, int notReadyCount)
    {
        if (totalCount == 0)
        {
            return GetResourceString(SummaryNoneFoundResourceKey, SummaryNoneFoundFallback);
        }

        var pattern = GetResourceString(SummaryResourceKey, SummaryFallback);
        return string.Format(CultureInfo.CurrentCulture, pattern, totalCount, readyCount, notReadyCount);
    }

    /// <summary>
    /// None found is reported as neutral, not as an error.
    /// </summary>
    private static LogItemSeverity ResolveSummarySeverity(int totalCount, int notReadyCount)
    {
        if (totalCount == 0)
        {
            return LogItemSeverity.Neutral;
        }

        return notReadyCount > 0
            ? LogItemSeverity.Error
            : LogItemSeverity.Success;
    }

    /// <summary>
    /// A missing or blank resource falls back to the built-in Czech text.
    /// </summary>
    private static string GetResourceString(string key, string fallback)
    {
        var value = Properties.Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }

    /// <summary>
    /// Scans the current user's personal store; OpenExistingOnly keeps the store from being created
    /// when it does not exist.
    /// </summary>
    private IReadOnlyList<TokenCertificateDiagnostic> GetTokenCertificateDiagnostics()
    {
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.OpenExistingOnly);

        var lines = new List<TokenCertificateDiagnostic>();
        var certificates = store.Certificates
            .OfType<X509Certificate2>()
            .OrderBy(GetCommonName, StringComparer.OrdinalIgnoreCase)
            .ToArray();

        foreach (var certificate in certificates)
        {
            // Certificates without a provider name, for example on platforms other than Windows,
            // are never counted as tokens.
            var providerName = TryGetProviderName(certificate);
            if (!IsTokenProvider(providerName))
            {
                continue;
            }

            var hasPrivateKey = certificate.HasPrivateKey;
            var line = BuildCheckCertificateLogLine(certificate, providerName, hasPrivateKey);
            lines.Add(new TokenCertificateDiagnostic(line, hasPrivateKey));
        }

        return lines;
    }

    /// <summary>
    /// Two-call pattern: the first call returns only the buffer size, the second fills the buffer.
    /// A failure or a size of zero means there is no key-provider info.
    /// </summary>
    private static string? TryGetProviderName(X509Certificate2 certificate)
    {
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }

        var size = 0u;
        if (!Vanara.PInvoke.Crypt32.CertGetCertificateContextProperty(
                (Vanara.PInvoke.Crypt32.PCCERT_CONTEXT)certificate.Handle,
                Vanara.PInvoke.Crypt32.CertPropId.CERT_KEY_PROV_INFO_PROP_ID,
                IntPtr.Zero,
                ref size) || size == 0)
        {
            return null;
        }

        // The buffer holds the struct and the strings its pointers refer to, so the name has to be
        // read out before the buffer is freed in the finally block.
        var rawValue = Marshal.AllocHGlobal((int)size);
        try
        {
            if (!Vanara.PInvoke.Crypt32.CertGetCertificateContextProperty(
                    (Vanara.PInvoke.Crypt32.PCCERT_CONTEXT)certificate.Handle,
                    Vanara.PInvoke.Crypt32.CertPropId.CERT_KEY_PROV_INFO_PROP_ID,
                    rawValue,
                    ref size))
            {
                return null;
            }

            var info = Marshal.PtrToStructure<CryptKeyProvInfoRaw>(rawValue);
            return Marshal.PtrToStringUni(info.ProviderNamePointer);
        }
        finally
        {
            Marshal.FreeHGlobal(rawValue);
        }
    }

    private static bool IsTokenProvider(string? providerName)
    {
        if (string.IsNullOrWhiteSpace(providerName))
        {
            return false;
        }

        foreach (var fragment in TokenProviderNameFragments)
        {
            if (providerName.Contains(fragment, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private static string BuildCheckCertificateLogLine(
        X509Certificate2 certificate,
        string? providerName,
        bool hasPrivateKey)
    {
        var commonName = GetCommonName(certificate);
        // Example: a NotAfter of 31 March 2027 is written as "27-03-31".
        var validUntil = certificate.NotAfter.ToString("yy-MM-dd", CultureInfo.InvariantCulture);
        var deviceName = ResolveDeviceName(certificate, providerName);
        var status = hasPrivateKey ? "✅" : "❌";

        // The line has the form "name-expiry-device-status"; the status is a check mark when a
        // private key is present and a cross when it is not.
        return $"{commonName}-{validUntil}-{deviceName}-{status}";
    }

    /// <summary>
    /// Also used as the sort key. Falls back to the full subject, and then to "UNKNOWN", so the key
    /// is never empty.
    /// </summary>
    private static string GetCommonName(X509Certificate2 certificate)
    {
        var simpleName = certificate.GetNameInfo(X509NameType.SimpleName, false);
        if (!string.IsNullOrWhiteSpace(simpleName))
        {
            return simpleName;
        }

        return string.IsNullOrWhiteSpace(certificate.Subject) ? "UNKNOWN" : certificate.Subject;
    }

    private static string ResolveDeviceName(X509Certificate2 certificate, string? providerName)
    {
        if (!string.IsNullOrWhiteSpace(providerName))
        {
            return providerName;
        }

        if (!string.IsNullOrWhiteSpace(certificate.FriendlyName))
        {
            return certificate.FriendlyName;
        }

        return CheckCertificateStoreDeviceName;
    }
    internal ExFunc? ExFunc { get; private set; }
    internal IoFunc? IoFunc { get; private set; }
    internal CertFunc? CertFunc { get; private set; }
    internal QuataVik.Legacy.Sign.SignFunc? SignFunc { get; private set; }
    internal PrescriptionFunc? PrescriptionFunc { get; private set; }
    internal EpoukazFunc? EpoukazFunc { get; private set; }
    internal EpoukazNewService? EpoukazNewService { get; private set; }
    internal GetCurrentConfigurationService? GetCurrentConfigurationService { get; private set; }
    internal EreceptNewService? EreceptNewService { get; private set; }
    internal NetFunc? NetFunc { get; private set; }
    internal QuataVik.Legacy.Payment.PaymentFunc? PaymentFunc { get; private set; }
    internal QuataVik.Legacy.Fiskal.FiskalProFunc? FiskalProFunc { get; private set; }
    internal CSSZePodaniFunc? csszepodaniFunc { get; private set; }
    internal InfoDlg? Dlg { get; private set; }

    private XmlData _xmlSet = new();
    private XmlData _xmlLng = new();
    private XmlData _xmlVer = new();

    private DeviceProcessInfo _devProcInfo = new();

    /// <summary>
    /// The command context wins when it is present. The setter writes both stores so they stay in
    /// sync.
    /// </summary>
    internal ModeFlag Mode
    {
        get => _commandContext is not null
            ? (ModeFlag)_commandContext.Mode
            : SessionState.ExecMode;
        set
        {
            SessionState.ExecMode = value;
            if (_commandContext is not null)
            {
                _commandContext.Mode = (int)value;
            }
        }
    }
    internal ReturnValueFlag ReturnValue
    {
        get => _commandContext is not null
            ? (ReturnValueFlag)_commandContext.ReturnValue
            : SessionState.ReturnValue;
        set
        {
            SessionState.ReturnValue = value;
            if (_commandContext is not null)
            {
                _commandContext.ReturnValue = (int)value;
            }
        }
    }
    internal MainForm()
        : this(null)
    {
    }
    
    /// <summary>
    /// A null dependencies argument leaves every service null; the properties that throw when their
    /// service is missing then fail on first use.
    /// </summary>
    internal MainForm(MainFormDependencies? dependencies)
    {
        var core = dependencies?.Core;
        var api = dependencies?.Api;
        var flow = dependencies?.Flow;
        _legacyBridge = core?.LegacyBridge;
        _appDiagnostics = core?.AppDiagnostics;
        _appSettings = core?.AppSettings;
        _legacyOptions = core?.LegacyOptions;
        _activationContext = core?.ActivationContext;
        _legacySessionState = core?.LegacySessionRuntimeState;
        _uiVisibilityService = core?.UiVisibilityService;
        _legacyDeviceBootstrapService = core?.DeviceBootstrapService;
        _legacyScheduler = core?.LegacyScheduler;
        _legacyExFuncAdapter = core?.LegacyExFuncAdapter;
        _deviceExecutionPreparationService = core?.DeviceExecutionPreparationService;
        _legacyRuntimeState = core?.LegacyRuntimeState;
        _commandContext = core?.CommandContext;
        _processRunner = core?.ProcessRunner;
        _agentSetupRestartSignal = core?.AgentSetupRestartSignal;
        _flowHandlers = flow?.FlowHandlers;
        _signProcessExecutor = flow?.SignProcessExecutor;
        _prescriptionProcessExecutor = flow?.PrescriptionProcessExecutor;
        _epoukazProcessExecutor = flow?.EpoukazProcessExecutor;
        _shutdownOrchestrator = flow?.ShutdownOrchestrator;
        _appOrchestrator = flow?.AppOrchestrator;
        _modeOrchestrator = flow?.ModeOrchestrator;
        _sessionStartupOrchestrator = flow?.SessionStartupOrchestrator;
        _commandLineService = flow?.CommandLineService;
        _processStartupPipeline = flow?.ProcessStartupPipeline;
        _dataParserService = flow?.DataParserService;
        _localizationService = flow?.LocalizationService;
        _mainFormObjectFactory = dependencies?.MainFormObjectFactory;
        if (dependencies is null)
        {
            _paymentApiService = null;
            _posApiService = null;
            _csszApiService = null;
            _prescriptionApiService = null;
            _epoukazApiService = null;
            _signApiService = null;
        }
        else
        {
            // api is assumed to be non-null whenever dependencies is non-null.
            _paymentApiService = api!.PaymentApiService;
            _posApiService = api.PosApiService;
            _csszApiService = api.CsszApiService;
            _prescriptionApiService = api.PrescriptionApiService;
            _epoukazApiService = api.EpoukazApiService;
            _signApiService = api.SignApiService;
        }

        // Init starts when the window is loaded; StartInit makes a second trigger do nothing.
        Loaded += (_, e) => StartInit(e);
        InitializeIfNeeded();
    }

    internal IAppConfig RuntimeConfig => _legacyBridge?.AppConfig ?? throw new InvalidOperationException("IAppConfig not available.");
    internal IAppSettings RuntimeSettings => _appSettings ?? throw new InvalidOperationException("IAppSettings not available.");
    internal IProcessRunner ProcessRunner => _processRunner ?? throw new InvalidOperationException("IProcessRunner not available.");
    private IAgentSetupRestartSignal AgentSetupRestartSignal => _agentSetupRestartSignal ?? throw new InvalidOperationException("IAgentSetupRestartSignal not available.");
    internal IUiVisibilityService? UiVisibilityService => _uiVisibilityService;
    private ILegacySessionRuntimeState SessionState => _legacySessionState ?? throw new InvalidOperationException("ILegacySessionRuntimeState not available.");
    private ILegacyScheduler Scheduler => _legacyScheduler ?? throw new InvalidOperationException("ILegacyScheduler not available.");
    private ILegacyExFuncAdapter ExFuncAdapter => _legacyExFuncAdapter ?? throw new InvalidOperationException("ILegacyExFuncAdapter not available.");
    private ILegacyDeviceBootstrapService DeviceBootstrapService => _legacyDeviceBootstrapService ?? throw new InvalidOperationException("ILegacyDeviceBootstrapService not available.");
    private ILegacyDeviceExecutionPreparationService DeviceExecutionPreparationService => _deviceExecutionPreparationService ?? throw new InvalidOperationException("ILegacyDeviceExecutionPreparationService not available.");
    private ILegacyOptions LegacyOptions => _legacyOptions ?? throw new InvalidOperationException("ILegacyOptions not available.");
    private ILegacyProcessStartupPipeline ProcessStartupPipeline => _processStartupPipeline ?? throw new InvalidOperationException("ILegacyProcessStartupPipeline not available.");
    private ILegacySignProcessExecutor SignProcessExecutor => _signProcessExecutor ?? throw new InvalidOperationException("ILegacySignProcessExecutor not available.");
    private ILegacyPrescriptionProcessExecutor PrescriptionProcessExecutor => _prescriptionProcessExecutor ?? throw new InvalidOperationException("ILegacyPrescriptionProcessExecutor not available.");
    private ILegacyEpoukazProcessExecutor EpoukazProcessExecutor => _epoukazProcessExecutor ?? throw new InvalidOperationException("ILegacyEpoukazProcessExecutor not available.");
    private ILegacyAppOrchestrator AppOrchestrator => _appOrchestrator ?? throw new InvalidOperationException("ILegacyAppOrchestrator not available.");
    private ILegacyModeOrchestrator ModeOrchestrator => _modeOrchestrator ?? throw new InvalidOperationException("ILegacyModeOrchestrator not available.");
    private ILegacySessionStartupOrchestrator SessionStartupOrchestrator => _sessionStartupOrchestrator ?? throw new InvalidOperationException("ILegacySessionStartupOrchestrator not available.");
    private ILegacyShutdownOrchestrator ShutdownOrchestrator => _shutdownOrchestrator ?? throw new InvalidOperationException("ILegacyShutdownOrchestrator not available.");
    private ILegacyCommandLineService CommandLineService => _commandLineService ?? throw new InvalidOperationException("ILegacyCommandLineService not available.");
    private ILegacyDataParserService DataParserService => _dataParserService ?? throw new InvalidOperationException("ILegacyDataParserService not available.");
    private ILegacyLocalizationService LocalizationService => _localizationService ?? throw new InvalidOperationException("ILegacyLocalizationService not available.");
    private LegacyFlowHandlers FlowHandlers => _flowHandlers ?? throw new InvalidOperationException("LegacyFlowHandlers not available.");
    internal string CurrentLanguage => _commandContext?.AppLanguage ?? SessionState.AppLanguage;
    internal string CurrentMainServer => SessionState.MainServer;
    internal bool UseLocalResources => _commandContext?.LocalResources ?? SessionState.LocalResources;
    internal bool AppLogEnabled
    {
        get => SessionState.AppLog;
        set => SessionState.AppLog = value;
    }
    internal bool CurrentAppLog => _commandContext?.AppLog ?? SessionState.AppLog;

    internal void UpdateLanguageAndServer(string language, string mainServer)
    {
        SessionState.MainServer = mainServer;
        SessionState.AppLanguage = language;
        if (_commandContext is not null)
        {
            _commandContext.AppLanguage = language;
        }
    }
    /// <summary>
    /// Starting a manual command clears the forced-visible flag, so visibility from an earlier
    /// command does not carry over.
    /// </summary>
    internal void SetManualCommandUiFlags(bool value)
    {
        SessionState.SuppressUpdateForManual = value;
        if (value)
        {
            SessionState.ForceUiVisibleForManual = false;
        }
    }
    internal void SetForceUiVisibleForManual(bool value)
    {
        SessionState.ForceUiVisibleForManual = value;
    }
    internal bool ShouldRestoreHiddenManualWindow()
    {
        return SessionState.SuppressUpdateForManual && SessionState.ForceUiVisibleForManual;
    }

    /// <summary>
    /// Reports busy only while a manual command is suppressing updates and the guard says it is
    /// busy.
    /// </summary>
    internal bool IsBusyManualLegacyCommand()
    {
        var guard = (Avalonia.Application.Current as QuataVik.App)
            ?.Services
            .GetService(typeof(ICommandInvocationGuard)) as ICommandInvocationGuard;

        if (!IsManualUpdateSuppressed)
        {
            return false;
        }

        return guard?.IsBusy == true;
    }
    /// <summary>
    /// Hides the window only for a suppressed manual command that was not forced visible, is not
    /// Check or Test, and whose service UI is not always on.
    /// </summary>
    internal void EnforceHiddenActivationIfNeeded()
    {
        if (IsUnitTestContext || UiVisibilityService is null)
        {
            return;
        }

        if (!SessionState.SuppressUpdateForManual)
        {
            return;
        }

        if (SessionState.ForceUiVisibleForManual)
        {
            return;
        }

        if (SessionState.ExecMode is ModeFlag.Check or ModeFlag.Test)
        {
            return;
        }

        if (UiVisibilityService.IsServiceUiAlwaysEnabled(SessionState.ExecMode, _mainData.IsApiCore))
        {
            return;
        }

        Scheduler.PostToUi(() =>
        {
            if (this.IsVisible)
            {
                Hide();
            }

            this.ShowInTaskbar = false;
        });
    }

    private bool IsUnitTestContext => _legacyRuntimeState?.IsUnitTestContext == true;
    private string[] UnitTestArgs => _legacyRuntimeState?.UnitTestArgs ?? Array.Empty<string>();

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
    Task ILegacyCommandHost.RunCommandFromArgumentAsync(string argument)
    {
        return RunCommandFromArgumentAsync(argument);
    }

    Task ILegacyModeHost.ProcessInit()
    {
        return ProcessInit();
    }

    Task ILegacyModeHost.ProcessAgentSetup()
    {
        return ProcessAgentSetup();
    }

    /// <summary>
    /// Objects are created on the UI thread; from any other thread this blocks until the UI thread
    /// has run BindInstances.
    /// </summary>
    private bool InitClasses()
    {
        bool BindInstances()
        {
            if (_mainFormObjectFactory is null)
            {
                return false;
            }

            var objects = _mainFormObjectFactory.Create(this);
            this.ExFunc = objects.ExFunc;
            this.IoFunc = objects.IoFunc;
            this.CertFunc = objects.CertFunc;
            this.SignFunc = objects.SignFunc;
            this.PrescriptionFunc = objects.PrescriptionFunc;
            this.EpoukazFunc = objects.EpoukazFunc;
            this.EpoukazNewService = objects.EpoukazNewService;
            this.GetCurrentConfigurationService = objects.GetCurrentConfigurationService;
            this.EreceptNewService = objects.EreceptNewService;
            this.NetFunc = objects.NetFunc;
            this.PaymentFunc = objects.PaymentFunc;
            this.FiskalProFunc = objects.FiskalProFunc;
            this.csszepodaniFunc = objects.CssZePodaniFunc;
            this.Dlg = objects.InfoDlg;
            return true;
        }

        try
        {
            if (Scheduler.IsUiThread)
            {
                return BindInstances();
            }

            return Scheduler.InvokeOnUiAsync(BindInstances).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }
    /// <summary>
    /// Resets the session, then copies its defaults into the command context so both hold the same
    /// values. Fails when the application folder cannot be found.
    /// </summary>
    private bool InitVariables()
    {
        try
        {
            SessionState.ResetCoreState();
            if (_commandContext is not null)
            {
                _commandContext.Mode = (int)SessionState.ExecMode;
                _commandContext.ReturnValue = (int)SessionState.ReturnValue;
                _commandContext.AppLanguage = SessionState.AppLanguage;
                _commandContext.LocalResources = SessionState.LocalResources;
                _commandContext.AppLog = SessionState.AppLog;
            }

            if (!IoFunc!.GetApplicationFolder(out var path))
            {
                return false;
            }

            SessionState.MainPath = path;

            return true;

        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }
    private bool InitControls()
    {
        try
        {
            Scheduler.InvokeOnUi(() =>
            {
                Title = "Torterex Propojka";

                InitProgressBar();
            });

            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }
    /// <summary>
    /// LocalResources stays true while the language XML loads, so any messages in the meantime use
    /// built-in resources. It is set back to false only on success.
    /// </summary>
    private async Task<bool> LocalizeApplication()
    {
        try
        {
            //uses previous and default values
            SessionState.LocalResources = true;
            if (_commandContext is not null)
            {
                _commandContext.LocalResources = true;
            }

            if (!await IoFunc!.ProcessXmlFile(_xmlLng, XmlFile.Language))
            {
                return false;
            }

            SessionState.LocalResources = false;
            if (_commandContext is not null)
            {
                _commandContext.LocalResources = false;
            }

            return true;

        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }
    private Task ProcessApplicationStart()
    {
        return AppOrchestrator.ProcessApplicationStartAsync(this);
    }

    internal async Task ProcessApplicationStartCoreAsync()
    {
        await ModeOrchestrator.ProcessApplicationStartAsync(this, CancellationToken.None);
    }
    internal Task ExitPrg(bool bErrorInitExit, ModeFlag mFlg, bool checkStatus, string lng, object? data = null)
    {
        return AppOrchestrator.ExitAsync(this, bErrorInitExit, mFlg, checkStatus, lng, data);
    }

    /// <summary>
    /// For Check mode the result is shown and the dialog awaited before shutdown. A Test run
    /// returns early without exiting, whether or not the window is visible.
    /// </summary>
    internal async Task ExitPrgCoreAsync(bool bErrorInitExit, ModeFlag mFlg, bool checkStatus, string lng, object? data = null)
    {
        try
        {
            if (IsUnitTestContext)
            {
                await ExitPrgCoreAsync(bErrorInitExit);
                return;
            }

            await Scheduler.InvokeOnUiAsync(async () =>
            {
                var mainViewModel = DataContext as MainViewModel;

                this.IoFunc!.WriteLogFile("checkStatus", checkStatus.ToString());

                if (mFlg is ModeFlag.Check or ModeFlag.Test)
                {
                    // Check always reveals the window; Test reveals it only when it is already
                    // visible or a manual reveal is active.
                    var checkVisible = mFlg == ModeFlag.Check || IsVisible || (UiVisibilityService?.IsManualRevealActive(this) ?? false);

                    if (!checkVisible)
                    {
                        if (mFlg == ModeFlag.Test)
                        {
                            return;
                        }
                    }
                    else
                    {
                        UiVisibilityService?.Reveal(this, true, "check:result");

                        if (mFlg == ModeFlag.Test)
                        {
                            return;
                        }

                        if (SessionState.LocalResources)
                        {
                            var message = checkStatus ? QuataVik.Properties.Resources.CHECK_SUCCESS : QuataVik.Properties.Resources.CHECK_ERROR;
                            InsertTextToLog(BuildRuntimeAccessLevelLogLine());
                            if (mainViewModel is not null)
                            {
                                mainViewModel.TopMessage = message;
                            }
                            else
                            {
                                logger.Warn("MainViewModel not available while showing local check result.");
                            }

                            await ShowCheckResultDialogAsync(message);
                        }
                        else
                        {
                            var message = checkStatus ? LocalizationService.GetLocalizedString(this.ExFunc!, _xmlLng, "CHECK_SUCCESS", lng) : LocalizationService.GetLocalizedString(this.ExFunc!, _xmlLng, "CHECK_ERROR", lng);
                            InsertTextToLog(BuildRuntimeAccessLevelLogLine());
                            if (mainViewModel is not null)
                            {
                                mainViewModel.TopMessage = message;
                            }
                            else
                            {
                                logger.Warn("MainViewModel not available while showing localized check result.");
                            }

                            await ShowCheckResultDialogAsync(message);
                        }
                    }
                }

                // Not reached for Test runs, because of the early returns above.
                await ExitPrgCoreAsync(bErrorInitExit);
            });
        }
        catch (Exception ex)
        {
            // Any failure during exit ends up as a dialog showing the exception message.
            await ShowCheckResultDialogAsync(ex.Message);
        }
    }

    private async Task ShowCheckResultDialogAsync(string message)
    {
        if (ShouldAutoAcknowledgeCheckResult())
        {
            var autoAckDelayMs = GetCheckResultAutoAckDelayMs();
            logger.Info("check-result auto-ack enabled delayMs={DelayMs}", autoAckDelayMs);

            var autoAckDialog = new CheckResultWindow(message, true, autoAckDelayMs);
            await ShowOwnedModelessDialogAsync(autoAckDialog);
            return;
        }

        var dialog = new CheckResultWindow(message);
        await ShowOwnedModelessDialogAsync(dialog);
    }

    /// <summary>
    /// Completes when the dialog closes; the handler removes itself so the dialog is not kept alive
    /// by it.
    /// </summary>
    private Task ShowOwnedModelessDialogAsync(Avalonia.Controls.Window dialog)
    {
        var completion = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);

        void OnClosed(object? sender, EventArgs args)
        {
            dialog.Closed -= OnClosed;
            completion.TrySetResult(null);
        }

        dialog.Closed += OnClosed;
        dialog.Show(this);
        return completion.Task;
    }

    private bool ShouldAutoAcknowledgeCheckResult()
    {
        try
        {
            if (RuntimeConfig.Get<bool>("Local:Automation:AutoAcknowledgeCheckResult"))
            {
                return true;
            }

            return RuntimeConfig.Get<bool>("Local:Ui:AutoAcknowledgeCheckResult");
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Example: a configured value of 90000 is clamped to 60000. When reading the setting throws,
    /// 250 ms is used.
    /// </summary>
    private int GetCheckResultAutoAckDelayMs()
    {
        try
        {
            var configured = RuntimeConfig.Get<int>("Local:Automation:CheckResultAutoAckDelayMs");
            return Math.Clamp(configured, 0, 60_000);
        }
        catch
        {
            return 250;
        }
    }
    internal Task ExitPrg(bool bErrorInitExit = false)
    {
        return AppOrchestrator.ExitSimpleAsync(this, bErrorInitExit);
    }

    /// <summary>
    /// In daemon mode a manual non-check command only hides the window and returns; Check still
    /// goes on to the normal shutdown.
    /// </summary>
    internal async Task ExitPrgCoreAsync(bool bErrorInitExit = false)
    {
        try
        {
            var manualDaemonMode = SessionState.SuppressUpdateForManual && RuntimeSettings.GetLocal().RunAsDaemon;
            if (manualDaemonMode)
            {
                var mode = SessionState.ExecMode;
                if (mode is not ModeFlag.Check and not ModeFlag.Test)
                {
                    // Non-check manual commands stay hidden; tray keeps daemon available.
                    await Scheduler.InvokeOnUiAsync(() => Hide());
                    if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime
                        && lifetime.MainWindow is IMainWindowShell shell)
                    {
                        shell.SetMode(AppWindowMode.Daemon);
                    }
                }

                // Check must produce the normal shutdown path even in daemon mode.
                if (SessionState.ExecMode != ModeFlag.Check)
                {
                    return;
                }
            }

            if (IsUnitTestContext)
            {
                this.IoFunc!.WriteLogFile("ExitPrg-UnitTest", "1");
                // The exit code is the numeric value of ReturnValue.
                Environment.ExitCode = Convert.ToInt32(ReturnValue);
                try
                {
                    var lifetime = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
                    if (lifetime is not null)
                    {
                        await Scheduler.InvokeOnUiAsync(() => lifetime.Shutdown(Environment.ExitCode));
                    }
                }
                catch (Exception ex)
                {
                    logger.Warn(ex, "UnitTest shutdown failed");
                }

                return;
            }

            await ShutdownOrchestrator.HandleAsync(this, bErrorInitExit);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    private async Task SimulateUpdateUiAsync(MainViewModel mvm)
    {
        var version = _appDiagnostics?.Collect().VelopackVersion
            ?? Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        mvm.SetUpdateVersions(version, version);
        mvm.SetMockUpdateMode(true);
        mvm.StartUpdateUi();

        // Reports 0, 20, ... 100, one per second, about six seconds in all.
        for (var value = 0; value <= 100; value += 20)
        {
            mvm.UpdateProgress.Report(value);
            await Task.Delay(TimeSpan.FromSeconds(1));
        }

        mvm.SetMockUpdateMode(false);
    }
    private async Task<bool> RunProcessAsync(DeviceProcessInfo pDevInfo)
    {
        try
        {
            // Start the child process.
            if (!TryGetPrimaryExecutablePath(pDevInfo, out var executablePath))
            {
                return false;
            }

            string parameters = pDevInfo.GetParametersList();

            // The result is ignored; when this returns false for QuickVision, the parameters built
            // above are used as they are.
            UpdateParameters(ref pDevInfo, ref parameters);
            return await TryStartProcessWithElevationHandlingAsync(
                new ProcessStartRequest(
                    FileName: executablePath,
                    Arguments: parameters,
                    WorkingDirectory: Path.GetDirectoryName(executablePath)),
                "process:exe");
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// Only the first entry of ExePathList is used; an empty list or a blank path fails.
    /// </summary>
    private static bool TryGetPrimaryExecutablePath(DeviceProcessInfo deviceProcessInfo, out string executablePath)
    {
        executablePath = string.Empty;
        if (deviceProcessInfo.ExePathList is null || deviceProcessInfo.ExePathList.Count == 0)
        {
            return false;
        }

        executablePath = deviceProcessInfo.ExePathList[0];
        return !string.IsNullOrWhiteSpace(executablePath);
    }
    private bool UpdateParameters(ref DeviceProcessInfo pDevInfo, ref string pArgs)
    {
        try
        {
            switch (pDevInfo.DeviceType)
            {
                case "RVG_3SHAPE":
                    pArgs = pDevInfo.GetParametersList() + " -merge";
                    break;
                case "RVG_TRIDENT":
                    pArgs = pDevInfo.AllAttrs;
                    break;
                case "RVG_QUICKVISION":
                    if (string.IsNullOrEmpty(pDevInfo.DataPath))
                    {
                        return false;
                    }

                    // Takes the first character of DataPath as the drive letter; for example
                    // "D:\\data" gives "D /ALINK".
                    var driveLetter = pDevInfo.DataPath[..1];
                    pArgs = $"{driveLetter} /ALINK";
                    break;
                default:
                    pArgs = pDevInfo.GetParametersList();
                    break;
            }

            return true;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    private string GetLocalizedString(XmlData languageFile, string key, string language)
    {
        return ExFuncAdapter.GetLocalizedString(this.ExFunc!, languageFile, key, language);
    }
    internal XmlData? GetLanguageFile()
    {
        try
        {
            return _xmlLng;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return null;
        }
    }
    internal void InitProgressBar()
    {
        UpdateProgressBar(0, 100, 0);
    }
    internal void UpdateProgressBar(int iMin, int iMax, int iVal)
    {
        try
        {
            Scheduler.InvokeOnUi(() =>
            {
                _pbMain.Minimum = iMin;
                _pbMain.Maximum = iMax;
            });

            UpdateProgressBar(iVal);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }
    /// <summary>
    /// When the value is above zero it is written again as value minus one, so the bar always ends
    /// one step below the reported value.
    /// </summary>
    internal void UpdateProgressBar(int iVal)
    {
        try
        {
            Scheduler.InvokeOnUi(() =>
            {
                _pbMain.Value = iVal;
                if (iVal > 0)
                {
                    _pbMain.Value = iVal - 1;
                }

                _pbMain.InvalidateVisual();
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }
    internal void StartInfoDlg()
    {
        try
        {
            Dlg!.Show();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }
    internal void CloseInfoDlg()
    {
        try
        {
            Dlg!.Close();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }
    internal bool IsManualUpdateSuppressed => SessionState.SuppressUpdateForManual;
    internal bool IsApiCoreMode => _mainData.IsApiCore;
    internal MainViewModel? CreateMainViewModel() => _legacyBridge?.CreateMainViewModel();
    internal IUpdaterService? GetUpdaterService() => _legacyBridge?.UpdaterService;
    internal IProgress<int>? GetUpdateProgress() => progress;
    internal void SetUpdateProgress(IProgress<int>? updateProgress)
    {
        progress = updateProgress;
    }
    internal Task RunSimulateUpdateUiAsync(MainViewModel vm) => SimulateUpdateUiAsync(vm);
    internal void WriteExitDiagnostics(bool errorInitExit)
    {
        this.IoFunc!.WriteLogFile("ExitPrg", "1");
        this.IoFunc.WriteLogFile("bErrorInitExit", errorInitExit.ToString());
        GC.Collect();

        Environment.ExitCode = Convert.ToInt32(ReturnValue);
        this.IoFunc.WriteLogFile("ExitCode", Environment.ExitCode.ToString());
    }
    internal void SetInfoDlgText(string strText)
    {
        try
        {
            Dlg!.LblDocument.Content = strText;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }
    /// <summary>
    /// Rvg and Sign share the one settings XML object, so loading one replaces the other.
    /// </summary>
    internal bool GetXmlObject(XmlFile xmlFile, ref XmlData xmlData)
    {
        try
        {
            xmlData = null;

            switch (xmlFile)
            {
                case XmlFile.Rvg:
                case XmlFile.Sign:
                    xmlData = _xmlSet;
                    break;
                case XmlFile.Language:
                    xmlData = _xmlLng;
                    break;
                case XmlFile.Version:
                    xmlData = _xmlVer;
                    break;
                default:
                    return false;
            }

            return xmlData != null;
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return false;
        }
    }

    /// <summary>
    /// One elevation retry is allowed: when the start needs administrator rights and the user
    /// agrees, it starts again as administrator. A missing file is reported and never retried.
    /// </summary>
    internal async Task<bool> TryStartProcessWithElevationHandlingAsync(ProcessStartRequest request, string commandLabel)
    {
        var attempt = ProcessRunner.TryStartWithResult(request);
        if (attempt.Started)
        {
            return true;
        }

        if (attempt.FailureKind == ProcessStartFailureKind.FileNotFound)
        {
            logger.Error(
                "Process start aborted: executable file not found. command={CommandLabel} file={FileName}",
                commandLabel,
                request.FileName);
            await NotifyProcessStartFileNotFoundAsync(request.FileName);
            return false;
        }

        // Never on platforms other than Windows and never under unit tests, so tests cannot show a
        // UAC prompt.
        var eligibleForElevationRetry =
            OperatingSystem.IsWindows()
            && attempt.RequiresElevation
            && !IsUnitTestContext;
        if (!eligibleForElevationRetry)
        {
            return false;
        }

        logger.Warn(
            "Process start requires elevation. command={CommandLabel} file={FileName} kind={FailureKind} nativeCode={NativeErrorCode}",
            commandLabel,
            request.FileName,
            attempt.FailureKind,
            attempt.NativeErrorCode);

        var retryApproved = await PromptRetryAsAdministratorAsync(commandLabel, request.FileName);
        if (!retryApproved)
        {
            return false;
        }

        var retryAttempt = ProcessRunner.TryStartWithResult(request with { RunAsAdministrator = true });
        if (retryAttempt.Started)
        {
            return true;
        }

        if (retryAttempt.FailureKind == ProcessStartFailureKind.UserCanceledElevation)
        {
            logger.Info(
                "UAC elevation prompt canceled by user. command={CommandLabel} file={FileName}",
                commandLabel,
                request.FileName);
            return false;
        }

        logger.Error(
            "Process start failed after elevation retry. command={CommandLabel} file={FileName} kind={FailureKind} nativeCode={NativeErrorCode}",
            commandLabel,
            request.FileName,
            retryAttempt.FailureKind,
            retryAttempt.NativeErrorCode);
        return false;
    }

    internal bool IsRunningAsAdministrator()
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "Failed to determine runtime administrator status.");
            return false;
        }
    }

    private async Task NotifyProcessStartFileNotFoundAsync(string? fileName)
    {
        if (IsUnitTestContext)
        {
            return;
        }

        try
        {
            var logMessage = GetUiResourceString(
                "PROCESS_START_FILE_NOT_FOUND_MESSAGE",
                "Aplikaci se nepodařilo spustit: požadovaný spouštěcí soubor nebyl nalezen.");
            var targetPattern = GetUiResourceString(
                "PROCESS_START_FILE_NOT_FOUND_TARGET",
                "Soubor: {0}");
            var targetLine = string.Format(CultureInfo.CurrentCulture, targetPattern, fileName);

            await AppendUiErrorLogLineAsync(logMessage);
            await AppendUiErrorLogLineAsync(targetLine);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Failed to append process-start file-not-found log entry.");
        }
    }

    /// <summary>
    /// A hidden owner window is shown for the dialog and hidden again afterwards. A failure to show
    /// the dialog counts as a refusal.
    /// </summary>
    private async Task<bool> PromptRetryAsAdministratorAsync(string commandLabel, string? fileName)
    {
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        try
        {
            await Scheduler.InvokeOnUiAsync(async () =>
            {
                var dialog = new ElevationRequestWindow(
                    BuildElevationPromptMessage(commandLabel, fileName),
                    GetUiResourceString("ELEVATION_RETRY_AS_ADMIN", "Spustit jako správce"));
                var ownerRevealed = !IsVisible;
                if (ownerRevealed)
                {
                    UiVisibilityService?.ForceShow(this, "elevation:retry-dialog");
                }

                try
                {
                    var approved = await dialog.ShowDialog<bool>(this);
                    completion.TrySetResult(approved);
                }
                finally
                {
                    if (ownerRevealed && IsVisible)
                    {
                        Hide();
                    }
                }
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Failed to show elevation retry dialog.");
            completion.TrySetResult(false);
        }

        return await completion.Task;
    }

    internal string BuildRuntimeAccessLevelLogLine()
    {
        var accessLevel = IsRunningAsAdministrator()
            ? GetUiResourceString("CHECK_RUNTIME_ADMIN", "správce")
            : GetUiResourceString("CHECK_RUNTIME_STANDARD", "standardní uživatel");
        return string.Format(
            CultureInfo.CurrentCulture,
            GetUiResourceString("CHECK_RUNTIME_PRIVILEGE", "Oprávnění: {0}"),
            accessLevel);
    }

    private string BuildElevationPromptMessage(string commandLabel, string? fileName)
    {
        var baseMessage = GetUiResourceString(
            "ELEVATION_REQUIRED_MESSAGE",
            "Tato akce vyžaduje oprávnění správce. Chcete ji spustit se zvýšenými oprávněními?");
        var targetPattern = GetUiResourceString(
            "ELEVATION_REQUIRED_TARGET",
            "Program: {0}");

        var target = string.Format(CultureInfo.CurrentCulture, targetPattern, fileName);

        return string.Join(
            Environment.NewLine + Environment.NewLine,
            [
                baseMessage,
                target
            ]);
    }

    private static string GetUiResourceString(string key, string fallback)
    {
        var value = Properties.Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }
    void ILegacyEpoukazRuntimeHost.WriteLogItem(LogFlag flag, params object[] parameters)
    {
        WriteLogItem(flag, parameters);
    }

    void ILegacyEpoukazRuntimeHost.WriteLogItemStatus(LogFlag flag)
    {
        WriteLogItemStatus(flag);
    }

    Task<CertificateSelectionResult> ILegacyEpoukazRuntimeHost.SelectCertificateAsync(X509Certificate2 certificate, EpoukazProcessInfo processInfo)
    {
        return CertFunc!.GetCertificateSelectionResult(certificate, processInfo);
    }

    bool ILegacyEpoukazRuntimeHost.TryGetCertificateName(X509Certificate2 certificate, out string certificateName)
    {
        var certificateRef = certificate;
        certificateName = string.Empty;
        return CertFunc!.GetCertificateName(ref certificateRef, ref certificateName);
    }

    string ILegacyEpoukazRuntimeHost.ResolveElectronicPrescriptionProfileName(X509Certificate2 certificate)
    {
        var certificateRef = certificate;
        var certificateName = string.Empty;
        if (CertFunc!.GetCertificateName(ref certificateRef, ref certificateName))
        {
            return certificateName;
        }

        if (!UseLocalResources)
        {
            return ExFunc!.GetXmlLocalizedString(GetLanguageFile()!, "ELECTRONIC_PRESCRIPTION", CurrentLanguage);
        }

        return Properties.Resources.ELECTRONIC_PRESCRIPTION;
    }

    Task ILegacyEpoukazRuntimeHost.SaveSignatureSettingsAsync(X509Certificate2 certificate, EpoukazProcessInfo processInfo, Guid userId)
    {
        return EpoukazFunc!.SaveSignatureSettings(certificate, processInfo, userId);
    }

    void ILegacyEpoukazRuntimeHost.SetComplete(bool success)
    {
        Dlg!.SetComplete(success);
    }

    Task ILegacyAppLifecycleHost.InitCoreAsync(RoutedEventArgs args)
    {
        return InitCoreAsync(args);
    }

    Task ILegacyAppLifecycleHost.ProcessApplicationStartCoreAsync()
    {
        return ProcessApplicationStartCoreAsync();
    }

    Task ILegacyAppLifecycleHost.ExitCoreAsync(bool errorInitExit, ModeFlag mode, bool checkStatus, string language, object? data)
    {
        return ExitPrgCoreAsync(errorInitExit, mode, checkStatus, language, data);
    }

    Task ILegacyAppLifecycleHost.ExitSimpleCoreAsync(bool errorInitExit)
    {
        return ExitPrgCoreAsync(errorInitExit);
    }

    Window ILegacyShutdownHost.Window => this;

    ModeFlag ILegacyShutdownHost.Mode => Mode;

    bool ILegacyShutdownHost.IsApiCoreMode => IsApiCoreMode;

    bool ILegacyShutdownHost.IsManualUpdateSuppressed => IsManualUpdateSuppressed;

    MainViewModel? ILegacyShutdownHost.CreateMainViewModel()
    {
        return CreateMainViewModel();
    }

    IUpdaterService? ILegacyShutdownHost.GetUpdaterService()
    {
        return GetUpdaterService();
    }

    IProgress<int>? ILegacyShutdownHost.GetUpdateProgress()
    {
        return GetUpdateProgress();
    }

    void ILegacyShutdownHost.SetUpdateProgress(IProgress<int>? updateProgress)
    {
        SetUpdateProgress(updateProgress);
    }

    Task ILegacyShutdownHost.RunSimulateUpdateUiAsync(MainViewModel vm)
    {
        return RunSimulateUpdateUiAsync(vm);
    }

    void ILegacyShutdownHost.WriteExitDiagnostics(bool errorInitExit)
    {
        WriteExitDiagnostics(errorInitExit);
    }

    Window ILegacyModeHost.Window => this;

    ModeFlag ILegacyModeHost.Mode => Mode;

    string ILegacyModeHost.CurrentLanguage => CurrentLanguage;

    bool ILegacyModeHost.IsApiCoreMode => IsApiCoreMode;

    string? ILegacyModeHost.ApiCoreRequestId => _mainData.ApiCoreArgs?.Id;

    Task ILegacyModeHost.ExitPrg(bool errorInitExit, ModeFlag mode, bool checkStatus, string language, object? data)
    {
        return ExitPrg(errorInitExit, mode, checkStatus, language, data);
    }

    Task ILegacyModeHost.SettingsRvg()
    {
        return LoadRvgSettingsAsync();
    }

    Task ILegacyModeHost.SettingsSign()
    {
        return LoadSignSettingsAsync();
    }

    Task ILegacyModeHost.SettingsPrescription()
    {
        return LoadPrescriptionSettingsAsync();
    }

    Task ILegacyModeHost.SettingsEpoukaz()
    {
        return LoadEpoukazSettingsAsync();
    }

    Task ILegacyModeHost.SettingsPayment()
    {
        return LoadPaymentSettingsAsync();
    }

    Task ILegacyModeHost.SettingsFiskalPro()
    {
        return LoadFiskalProSettingsAsync();
    }

    Task ILegacyModeHost.SettingsCSSZePodani()
    {
        return LoadCsszSettingsAsync();
    }

    Task ILegacyModeHost.ProcessRvg()
    {
        return RunRvgModeAsync();
    }

    Task ILegacyModeHost.ProcessSign()
    {
        return RunSignModeAsync();
    }

    Task ILegacyModeHost.ProcessPrescription()
    {
        return RunPrescriptionModeAsync();
    }

    Task ILegacyModeHost.ProcessPrescriptionNew()
    {
        return RunPrescriptionModeNewAsync();
    }

    Task ILegacyModeHost.ProcessEpoukaz()
    {
        return RunEpoukazModeAsync();
    }

    Task ILegacyModeHost.ProcessPayment()
    {
        return RunPaymentModeAsync();
    }

    Task ILegacyModeHost.ProcessFiskalPro()
    {
        return RunFiskalProModeAsync();
    }

    Task ILegacyModeHost.ProcessCSSZePodani()
    {
        return RunCsszModeAsync();
    }

    Task ILegacyModeHost.RunCheckCertificateDiagnostics()
    {
        return RunCheckCertificateDiagnosticsAsync();
    }

    ModeFlag ILegacyModeOrchestratorHost.StartupMode => _mainData.BMode;

    void ILegacyModeOrchestratorHost.WriteStartupModeLog(ModeFlag mode)
    {
        this.IoFunc!.WriteLogFile("mainData.bMode", mode.ToString());
    }

    void ILegacyModeOrchestratorHost.SetModeForExecution(ModeFlag mode)
    {
        Mode = mode;
    }

    void ILegacyModeOrchestratorHost.SyncCommandContextForModeExecution()
    {
        if (_commandContext is not null)
        {
            _commandContext.AppLanguage = SessionState.AppLanguage;
            _commandContext.AppLog = SessionState.AppLog;
        }
    }

    void ILegacyModeOrchestratorHost.ApplyModeStartVisibility()
    {
        ApplyServiceUiVisibility();
    }

    void ILegacyModeOrchestratorHost.WriteModeDispatchFailure(ModeFlag mode)
    {
        logger.Error("Mode dispatch failed for {Mode}.", mode);
    }

    void ILegacyModeOrchestratorHost.WriteModeDispatchException(Exception exception)
    {
        logger.Error(exception);
    }

    string ILegacyMainServerProvider.CurrentMainServer => CurrentMainServer;

    /// <summary>
    /// Runs every step whose bit is set in this fixed order: 1 file, 4 clipboard, 8 search top, 16
    /// search all, 32 web service, 2 exe, 64 WinAPI. A failed step is logged and the next one still
    /// runs.
    /// </summary>
    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessData(DeviceProcessInfo pDevInfo)
    {
        try
        {
            DeviceExecutionPreparationService.Prepare(this.ExFunc!, ref pDevInfo);

            if (pDevInfo.CheckStatus(1))
            {
                WriteLogItem(LogFlag.DataProcessFile);
                if (this.IoFunc!.WriteDataFile(ref pDevInfo))
                {
                    this.IoFunc.WriteLogFile("WriteFile", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc.WriteLogFile("WriteFile", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            if (pDevInfo.CheckStatus(4))
            {
                WriteLogItem(LogFlag.DataProcessClipboard);
                if (this.IoFunc!.CopyDataToClipboard(ref pDevInfo))
                {
                    this.IoFunc.WriteLogFile("CopyToClipboard", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc.WriteLogFile("CopyToClipboard", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            if (pDevInfo.CheckStatus(8))
            {
                WriteLogItem(LogFlag.DataProcessSearch);
                if (this.IoFunc!.Search(ref pDevInfo, true))
                {
                    this.IoFunc.WriteLogFile("SearchTop", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc.WriteLogFile("SearchTop", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            if (pDevInfo.CheckStatus(16))
            {
                WriteLogItem(LogFlag.DataProcessSearch);
                if (this.IoFunc!.Search(ref pDevInfo, false))
                {
                    this.IoFunc.WriteLogFile("SearchAll", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc.WriteLogFile("SearchAll", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            if (pDevInfo.CheckStatus(32))
            {
                WriteLogItem(LogFlag.DataProcessWebService);
                if (await this.IoFunc!.CallWebService(pDevInfo))
                {
                    this.IoFunc.WriteLogFile("CallWebservice", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc.WriteLogFile("CallWebservice", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            if (pDevInfo.CheckStatus(2))
            {
                WriteLogItem(LogFlag.DataProcessExe);
                if (await RunProcessAsync(pDevInfo))
                {
                    this.IoFunc!.WriteLogFile("RunProcess", "1");
                    this.IoFunc.WriteLogFile("EXE", pDevInfo.ExePath);
                    this.IoFunc.WriteLogFile("ARGS", pDevInfo.GetParametersList());
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc!.WriteLogFile("RunProcess", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            if (pDevInfo.CheckStatus(64))
            {
                WriteLogItem(LogFlag.DataProcessWinApi);
                if (this.IoFunc!.CallWinApi(ref pDevInfo))
                {
                    this.IoFunc.WriteLogFile("CallWinAPI", "1");
                    WriteLogItemStatus(LogFlag.Success);
                }
                else
                {
                    this.IoFunc.WriteLogFile("CallWinAPI", "0");
                    WriteLogItemStatus(LogFlag.Error);
                }
            }

            // Returns Ok even when single steps fail; only an exception returns Fail.
            return QuataVik.Services.Runtime.OperationResult.Ok("RVG_PROCESS_OK");
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=rvg_process code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("RVG_PROCESS_FAILED", "Device profile processing failed.");
        }
    }

    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessSign(SignProcessInfo signProcInfo)
    {
        try
        {
            var result = await SignProcessExecutor.ExecuteAsync(SignFunc, signProcInfo);
            if (!result.Success)
            {
                ReturnValue = ReturnValueFlag.ErrorDataProcess;
                WriteLogItemStatus(LogFlag.Error);
                logger.Error("stage=sign_flow code=EXECUTOR_FAILED resultCode={ResultCode} resultMessage={ResultMessage}", result.Code, result.Message);
            }

            return result;
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=sign_flow code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("SIGN_FLOW_EXCEPTION", "Unexpected error while processing sign flow.");
        }
    }

    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessPrescription(PrescriptionProcessInfo prescriptionProcInfo)
    {
        try
        {
            var result = await PrescriptionProcessExecutor.ExecuteAsync(this.PrescriptionFunc, prescriptionProcInfo);
            if (!result.Success)
            {
                ReturnValue = ReturnValueFlag.ErrorDataProcess;
                WriteLogItemStatus(LogFlag.Error);
                logger.Error("stage=prescription_flow code=EXECUTOR_FAILED resultCode={ResultCode} resultMessage={ResultMessage}", result.Code, result.Message);
            }

            return result;
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=prescription_flow code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("PRESCRIPTION_FLOW_EXCEPTION", "Unexpected error while processing prescription flow.");
        }
    }

    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessEpoukaz(EpoukazProcessInfo epoukazProcInfo)
    {
        try
        {
            var result = await EpoukazProcessExecutor.ExecuteAsync(this.EpoukazFunc, epoukazProcInfo);
            if (!result.Success)
            {
                ReturnValue = ReturnValueFlag.ErrorDataProcess;
                WriteLogItemStatus(LogFlag.Error);
                logger.Error("stage=epoukaz_flow code=EXECUTOR_FAILED resultCode={ResultCode} resultMessage={ResultMessage}", result.Code, result.Message);
            }

            return result;
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=epoukaz_flow code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("EPOUKAZ_FLOW_EXCEPTION", "Unexpected error while processing epoukaz flow.");
        }
    }

    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessCSSZePodani(CSSZePodaniProcessInfo csszepodaniProcInfo)
    {
        try
        {
            var result = await FlowHandlers.Cssz.ProcessAsync(
                csszepodaniProcInfo,
                CurrentAppLog,
                RevealWindowForAppLog,
                UpdateCsszRequestResultAsync,
                p => csszepodaniFunc!.ProcessCSSZePodani(p),
                p => csszepodaniFunc!.ViewCertificateInfo(p));
            if (!result.Success)
            {
                ReturnValue = ReturnValueFlag.ErrorDataProcess;
                WriteLogItemStatus(LogFlag.Error);
                logger.Error("stage=cssz_flow code=EXECUTOR_FAILED resultCode={ResultCode} resultMessage={ResultMessage}", result.Code, result.Message);
            }

            return result;
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=cssz_flow code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("CSSZ_FLOW_EXCEPTION", "Unexpected error while processing CSSZ flow.");
        }
    }

    private void RevealWindowForAppLog()
    {
        void Reveal()
        {
            WindowState = WindowState.Normal;
            IsVisible = true;
            ShowInTaskbar = true;
        }

        if (Scheduler.IsUiThread)
        {
            Reveal();
            return;
        }

        Scheduler.InvokeOnUi(Reveal);
    }

    /// <summary>
    /// Does nothing without a MainViewModel DataContext, and swallows any error so logging can
    /// never break a flow.
    /// </summary>
    internal void InsertTextToLog(string text, System.Drawing.Color? foreColor = null, Avalonia.Media.FontFamily? customFont = null)
    {
        try
        {
            Scheduler.InvokeOnUi(() =>
            {
                if (DataContext is not MainViewModel mvm)
                {
                    return;
                }

                AppendLogItems(mvm, SplitForLogWidth(text), LogItemSeverityPalette.ResolveSeverity(foreColor));
            });
        }
        catch (Exception)
        {
        }
    }

    internal async Task AppendUiLogLineAsync(string text)
    {
        await AppendUiLogLineAsync(text, LogItemSeverity.Neutral);
    }

    internal async Task AppendUiLogLineAsync(string text, LogItemSeverity severity)
    {
        try
        {
            await Scheduler.InvokeOnUiAsync(() =>
            {
                var mvm = GetActiveMainViewModel();
                if (mvm is null)
                {
                    return;
                }

                mvm.Log.IsVisible = true;
                AppendLogItems(mvm, SplitForLogWidth(text), severity);
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task AppendUiErrorLogLineAsync(string text)
    {
        await AppendUiLogLineAsync(text, LogItemSeverity.Error);
    }

    internal void ReportHeaderProgress(int value)
    {
        try
        {
            Scheduler.PostToUi(() =>
            {
                var mvm = GetActiveMainViewModel();
                if (mvm is null)
                {
                    return;
                }

                mvm.SetHeaderProgress(value);
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal void BeginHeaderProgress(string message)
    {
        try
        {
            Scheduler.PostToUi(() =>
            {
                var mvm = GetActiveMainViewModel();
                if (mvm is null)
                {
                    return;
                }

                // Keeps only the message from before the first begin, so nested begins restore the
                // original text at the end.
                if (!SessionState.ScanHeaderActive)
                {
                    SessionState.ScanHeaderPreviousMessage = mvm.TopMessage;
                }

                SessionState.ScanHeaderActive = true;
                mvm.TopMessage = message;
                mvm.SetHeaderProgress(1);
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal void EndHeaderProgress()
    {
        try
        {
            Scheduler.PostToUi(() =>
            {
                var mvm = GetActiveMainViewModel();
                if (mvm is null)
                {
                    return;
                }

                mvm.SetHeaderProgress(0);
                if (SessionState.ScanHeaderActive && !string.IsNullOrWhiteSpace(SessionState.ScanHeaderPreviousMessage))
                {
                    mvm.TopMessage = SessionState.ScanHeaderPreviousMessage;
                }

                SessionState.ScanHeaderActive = false;
                SessionState.ScanHeaderPreviousMessage = null;
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    /// <summary>
    /// Prefers the main window's view model, because the log may be shown in another window.
    /// </summary>
    private MainViewModel? GetActiveMainViewModel()
    {
        if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime
            && lifetime.MainWindow?.DataContext is MainViewModel mainWindowViewModel)
        {
            return mainWindowViewModel;
        }

        return DataContext as MainViewModel;
    }

    private static void AppendLogItems(MainViewModel vm, IReadOnlyList<string> segments, LogItemSeverity severity)
    {
        var background = LogItemSeverityPalette.ResolveBackground(severity);
        foreach (var segment in segments)
        {
            vm.Log.Items.Add(new LogItem
            {
                DisplayLeft = segment,
                BackgroundColor = background
            });
        }
    }

    private static IReadOnlyList<string> SplitForLogWidth(string text)
    {
        return UiTextOverflowSplitter.Split(text, LogItemTextMaxWidth, LogItemMaxCharacters, MeasureTextWidth);
    }

    /// <summary>
    /// Measures on an unbounded, non-wrapping TextBlock to get the full single-line width.
    /// </summary>
    private static double MeasureTextWidth(string text)
    {
        var textBlock = new TextBlock
        {
            Text = text,
            TextWrapping = TextWrapping.NoWrap
        };
        textBlock.Measure(new Avalonia.Size(double.PositiveInfinity, double.PositiveInfinity));
        return textBlock.DesiredSize.Width;
    }

    /// <summary>
    /// Adds text to the right end of the last log row; a neutral severity keeps its background
    /// colour.
    /// </summary>
    internal void UpdateTextToLog(string text, LogItemSeverity severity = LogItemSeverity.Neutral)
    {
        try
        {
            Scheduler.InvokeOnUi(() =>
            {
                if (DataContext is not MainViewModel mvm || mvm.Log.Items.Count == 0)
                {
                    return;
                }

                var lastIndex = mvm.Log.Items.Count - 1;
                var item = mvm.Log.Items[lastIndex];
                if (item is null)
                {
                    return;
                }

                item.DisplayRightEnd += text;
                if (severity != LogItemSeverity.Neutral)
                {
                    item.BackgroundColor = LogItemSeverityPalette.ResolveBackground(severity);
                    // The item is assigned back so the collection raises a change and the new
                    // background is drawn.
                    mvm.Log.Items[lastIndex] = item;
                }
            });
        }
        catch (Exception)
        {
        }
    }

    internal void WriteLogItemStatus(LogFlag logFlg)
    {
        try
        {
            WriteLogItemStatus(logFlg, CurrentLanguage);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    private ListBoxItem? GetListViewItem(Avalonia.Controls.ListBox lstview, int index)
    {
        try
        {
            return Scheduler.InvokeOnUiAsync(() => lstview.Items[index] as ListBoxItem).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            logger.Fatal(ex);
            return null;
        }
    }

    internal void WriteLogItemStatus(LogFlag logFlg, string lng)
    {
        try
        {
            switch (logFlg)
            {
                case LogFlag.Success:
                    UpdateTextToLog(
                        SessionState.LocalResources
                            ? Properties.Resources.LOG_STATUS_SUCCESS
                            : GetLocalizedString(_xmlLng, "LOG_STATUS_SUCCESS", lng),
                        LogItemSeverity.Success);
                    break;
                case LogFlag.Error:
                    // An error always makes the window visible, even for suppressed manual
                    // commands.
                    SessionState.ForceUiVisibleForManual = true;
                    UiVisibilityService?.ForceShow(this, "status:error");
                    RevealUiOnErrorIfSuppressed();
                    UpdateTextToLog(
                        SessionState.LocalResources
                            ? Properties.Resources.LOG_STATUS_ERROR
                            : GetLocalizedString(_xmlLng, "LOG_STATUS_ERROR", lng),
                        LogItemSeverity.Error);
                    break;
                case LogFlag.None:
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    private void ApplyServiceUiVisibility()
    {
        if (IsUnitTestContext)
        {
            return;
        }

        if (SessionState.ForceUiVisibleForManual)
        {
            UiVisibilityService?.Reveal(this, true, "manual:force");
            return;
        }

        UiVisibilityService?.ApplyForService(this, SessionState.ExecMode, _mainData.IsApiCore);
    }

    private void RevealUiOnErrorIfSuppressed()
    {
        if (IsUnitTestContext)
        {
            return;
        }

        UiVisibilityService?.RevealOnErrorIfSuppressed(this, SessionState.ExecMode, _mainData.IsApiCore);
    }

    private async Task MainForm_Shown(object sender, EventArgs e)
    {
        await ProcessApplicationStart();
    }

    internal void WriteLogItem(LogFlag logFlg, params object[] lParam)
    {
        try
        {
            WriteLogItem(logFlg, CurrentLanguage, lParam);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal void WriteLogItem(LogFlag logFlg, string lng, params object[] lParam)
    {
        string Text(string key, string localText)
        {
            return SessionState.LocalResources ? localText : GetLocalizedString(_xmlLng, key, lng);
        }

        void ReportFileProgress()
        {
            // Example: 3 of 4 gives 75. A second argument of zero throws, and the outer catch
            // swallows it.
            UpdateProgressBar((int)(Convert.ToDecimal(lParam[0]) / Convert.ToDecimal(lParam[1]) * 100m));
        }

        try
        {
            switch (logFlg)
            {
                case LogFlag.SystemError:
                    InsertTextToLog(Text("LOG_ERROR_SYSTEM", Properties.Resources.LOG_ERROR_SYSTEM));
                    break;
                case LogFlag.AppVersion:
                {
                    var version = _appDiagnostics?.Collect().VelopackVersion;
                    if (string.IsNullOrWhiteSpace(version))
                    {
                        version = string.Empty;
                        if (!ExFuncAdapter.TryGetApplicationVersion(this.ExFunc!, ref version))
                        {
                            version = "?";
                        }
                    }

                    InsertTextToLog(Text("LOG_APP_VERSION", Properties.Resources.LOG_APP_VERSION) + version, System.Drawing.Color.Black, _font);
                    break;
                }
                case LogFlag.ArgRead:
                    InsertTextToLog(Text("LOG_ARG_READ", Properties.Resources.LOG_ARG_READ));
                    break;
                case LogFlag.ArgData:
                    InsertTextToLog(Text("LOG_ARG_DATA", Properties.Resources.LOG_ARG_DATA));
                    break;
                case LogFlag.XmlrvgDownload:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_XML_RVG_DOWNLOAD_SERVER", Properties.Resources.LOG_XML_RVG_DOWNLOAD_SERVER), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_XML_RVG_DOWNLOAD", Properties.Resources.LOG_XML_RVG_DOWNLOAD));
                    }
                    break;
                case LogFlag.XmlrvgParse:
                    InsertTextToLog(Text("LOG_XML_RVG_PARSE", Properties.Resources.LOG_XML_RVG_PARSE));
                    break;
                case LogFlag.XmlSignDownload:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_XML_SIGN_DOWNLOAD_SERVER", Properties.Resources.LOG_XML_SIGN_DOWNLOAD_SERVER), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_XML_SIGN_DOWNLOAD", Properties.Resources.LOG_XML_SIGN_DOWNLOAD));
                    }
                    break;
                case LogFlag.XmlSignParse:
                    InsertTextToLog(Text("LOG_XML_SIGN_PARSE", Properties.Resources.LOG_XML_SIGN_PARSE));
                    break;
                case LogFlag.XmlPrescriptionDownload:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_XML_PRESCRIPTION_DOWNLOAD_SERVER", Properties.Resources.LOG_XML_PRESCRIPTION_DOWNLOAD_SERVER), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_XML_PRESCRIPTION_DOWNLOAD", Properties.Resources.LOG_XML_PRESCRIPTION_DOWNLOAD));
                    }
                    break;
                case LogFlag.XmlPrescriptionParse:
                    InsertTextToLog(Text("LOG_XML_PRESCRIPTION_PARSE", Properties.Resources.LOG_XML_PRESCRIPTION_PARSE));
                    break;
                case LogFlag.XmlPaymentDownload:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_XML_PAYMENT_DOWNLOAD_SERVER", Properties.Resources.LOG_XML_PAYMENT_DOWNLOAD_SERVER), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_XML_PAYMENT_DOWNLOAD", Properties.Resources.LOG_XML_PAYMENT_DOWNLOAD));
                    }
                    break;
                case LogFlag.XmlPaymentParse:
                    InsertTextToLog(Text("LOG_XML_PAYMENT_PARSE", Properties.Resources.LOG_XML_PAYMENT_PARSE));
                    break;
                case LogFlag.XMLCSSZePodaniDownload:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_XML_CSSZ_EPODANI_DOWNLOAD_SERVER", Properties.Resources.LOG_XML_CSSZ_EPODANI_DOWNLOAD_SERVER), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_XML_CSSZ_EPODANI_DOWNLOAD", Properties.Resources.LOG_XML_CSSZ_EPODANI_DOWNLOAD));
                    }
                    break;
                case LogFlag.XMLCSSZePodaniParse:
                    InsertTextToLog(Text("LOG_XML_CSSZ_EPODANI_PARSE", Properties.Resources.LOG_XML_CSSZ_EPODANI_PARSE));
                    break;
                case LogFlag.ArgParse:
                    InsertTextToLog(Text("LOG_ARG_PARSE", Properties.Resources.LOG_ARG_PARSE));
                    break;
                case LogFlag.DataParse:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PARSE", Properties.Resources.LOG_STATUS_DATA_PARSE));
                    break;
                case LogFlag.DataProcessFile:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PROCESS_FILE", Properties.Resources.LOG_STATUS_DATA_PROCESS_FILE));
                    break;
                case LogFlag.DataProcessClipboard:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PROCESS_CLIPBOARD", Properties.Resources.LOG_STATUS_DATA_PROCESS_CLIPBOARD));
                    break;
                case LogFlag.DataProcessSearch:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PROCESS_SEARCH", Properties.Resources.LOG_STATUS_DATA_PROCESS_SEARCH));
                    break;
                case LogFlag.DataProcessWebService:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PROCESS_WEBSERVICE", Properties.Resources.LOG_STATUS_DATA_PROCESS_WEBSERVICE));
                    break;
                case LogFlag.DataProcessExe:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PROCESS_EXE", Properties.Resources.LOG_STATUS_DATA_PROCESS_EXE));
                    break;
                case LogFlag.DataProcessWinApi:
                    InsertTextToLog(Text("LOG_STATUS_DATA_PROCESS_WINAPI", Properties.Resources.LOG_STATUS_DATA_PROCESS_WINAPI));
                    break;
                case LogFlag.SignInit:
                    InsertTextToLog(Text("LOG_STATUS_SIGN_INIT", Properties.Resources.LOG_STATUS_SIGN_INIT));
                    break;
                case LogFlag.SignCertificate:
                    if (lParam.Length == 1)
                    {
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_CERTIFICATE", Properties.Resources.LOG_STATUS_SIGN_CERTIFICATE), lParam[0]));
                    }
                    break;
                case LogFlag.SignCertificateNotify:
                    if (lParam.Length == 1)
                    {
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_CERTIFICATE_NOTIFY", Properties.Resources.LOG_STATUS_SIGN_CERTIFICATE_NOTIFY), lParam[0]), System.Drawing.Color.Red);
                    }
                    break;
                case LogFlag.SignCertificateInfo:
                    InsertTextToLog(Text("LOG_STATUS_SIGN_CERTIFICATE_INFO", Properties.Resources.LOG_STATUS_SIGN_CERTIFICATE_INFO));
                    break;
                case LogFlag.SignIdList:
                    InsertTextToLog(Text("LOG_STATUS_SIGN_ID_LIST", Properties.Resources.LOG_STATUS_SIGN_ID_LIST));
                    break;
                case LogFlag.SignDataDownload:
                case LogFlag.PrescriptionDataDownload:
                case LogFlag.EpoukazDataDownload:
                    if (lParam.Length == 2)
                    {
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_DATA_DOWNLOAD_FILE", Properties.Resources.LOG_STATUS_SIGN_DATA_DOWNLOAD_FILE), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_STATUS_SIGN_DATA_DOWNLOAD", Properties.Resources.LOG_STATUS_SIGN_DATA_DOWNLOAD));
                    }
                    break;
                case LogFlag.SignSignature:
                case LogFlag.PrescriptionSignature:
                case LogFlag.EpoukazSignature:
                    if (lParam.Length == 2)
                    {
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_SIGNATURE_FILE", Properties.Resources.LOG_STATUS_SIGN_SIGNATURE_FILE), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_STATUS_SIGN_SIGNATURE", Properties.Resources.LOG_STATUS_SIGN_SIGNATURE));
                    }
                    break;
                case LogFlag.SignAlreadySigned:
                    InsertTextToLog(Text("LOG_STATUS_SIGN_ALREADY_SIGNED", Properties.Resources.LOG_STATUS_SIGN_ALREADY_SIGNED), System.Drawing.Color.Orange);
                    break;
                case LogFlag.SignDataUpload:
                case LogFlag.PrescriptionDataUpload:
                    if (lParam.Length == 2)
                    {
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_DATA_UPLOAD_FILE", Properties.Resources.LOG_STATUS_SIGN_DATA_UPLOAD_FILE), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_STATUS_SIGN_DATA_UPLOAD", Properties.Resources.LOG_STATUS_SIGN_DATA_UPLOAD));
                    }
                    break;
                case LogFlag.SignOk:
                case LogFlag.PrescriptionOk:
                case LogFlag.EpoukazOk:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_OK_FILE", Properties.Resources.LOG_STATUS_SIGN_OK_FILE), lParam[0], lParam[1]), System.Drawing.Color.Green);
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_STATUS_SIGN_OK", Properties.Resources.LOG_STATUS_SIGN_OK), System.Drawing.Color.Green);
                    }
                    break;
                case LogFlag.SignOkAlready:
                    if (lParam.Length == 2)
                    {
                        ReportFileProgress();
                        InsertTextToLog(string.Format(Text("LOG_STATUS_SIGN_OK_ALREADY_FILE", Properties.Resources.LOG_STATUS_SIGN_OK_ALREADY_FILE), lParam[0], lParam[1]), System.Drawing.Color.Green);
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_STATUS_SIGN_OK_ALREADY", Properties.Resources.LOG_STATUS_SIGN_OK_ALREADY), System.Drawing.Color.Green);
                    }
                    break;
                case LogFlag.PaymentTerminalInit:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_INIT", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_INIT));
                    break;
                case LogFlag.PaymentTerminalConnect:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_CONNECT", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_CONNECT));
                    break;
                case LogFlag.PaymentTerminalDataPacket:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_DATA_PACKET", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_DATA_PACKET));
                    break;
                case LogFlag.PaymentTerminalSendData:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_SEND_DATA", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_SEND_DATA));
                    break;
                case LogFlag.PaymentTerminalDeviceId:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_DEVICE_ID", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_DEVICE_ID));
                    break;
                case LogFlag.PaymentTerminalRecvData:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_RECV_DATA", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_RECV_DATA));
                    break;
                case LogFlag.PaymentTerminalConfirmData:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_CONFIRM_DATA", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_CONFIRM_DATA));
                    break;
                case LogFlag.PaymentTerminalCompleted:
                    InsertTextToLog(Text("LOG_STATUS_PAYMENT_TERMINAL_COMPLETED", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_COMPLETED), System.Drawing.Color.Orange);
                    break;
                case LogFlag.PaymentTerminalError:
                    UiVisibilityService?.ForceShow(this, "log:payment-terminal-error");
                    if (lParam.Length == 1)
                    {
                        InsertTextToLog(string.Format(Text("LOG_STATUS_PAYMENT_TERMINAL_ERROR", Properties.Resources.LOG_STATUS_PAYMENT_TERMINAL_ERROR), lParam[0]));
                    }
                    break;
                case LogFlag.XmlVersionDownload:
                    if (lParam.Length == 2)
                    {
                        InsertTextToLog(string.Format(Text("LOG_XML_VERSION_DOWNLOAD_SERVER", Properties.Resources.LOG_XML_VERSION_DOWNLOAD_SERVER), lParam[0], lParam[1]));
                    }
                    else
                    {
                        InsertTextToLog(Text("LOG_XML_VERSION_DOWNLOAD", Properties.Resources.LOG_XML_VERSION_DOWNLOAD));
                    }
                    break;
                case LogFlag.XmlVersionParse:
                    InsertTextToLog(Text("LOG_XML_VERSION_PARSE", Properties.Resources.LOG_XML_VERSION_PARSE));
                    break;
                case LogFlag.Authorize:
                    InsertTextToLog(Text("LOG_AUTHORIZE", Properties.Resources.LOG_AUTHORIZE));
                    break;
                case LogFlag.XmlposDownload:
                    // POS download and parse reuse the version XML log texts.
                    InsertTextToLog(Text("LOG_XML_VERSION_DOWNLOAD", Properties.Resources.LOG_XML_VERSION_DOWNLOAD));
                    break;
                case LogFlag.XmlposParse:
                    InsertTextToLog(Text("LOG_XML_VERSION_PARSE", Properties.Resources.LOG_XML_VERSION_PARSE));
                    break;
                case LogFlag.PosSendDataStart:
                    InsertTextToLog(Text("POS_SENDING_STARTED", Properties.Resources.POS_SENDING_STARTED));
                    break;
                case LogFlag.None:
                case LogFlag.Success:
                case LogFlag.Error:
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    internal async Task SettingsRvg()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.Rvg))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    /// <summary>
    /// Registers an abort callback while setup runs and always clears it in the finally block. On
    /// success it switches on daemon mode and asks for a restart.
    /// </summary>
    internal async Task ProcessAgentSetup()
    {
        try
        {
            await ProcessStartupPipeline.RunAsync(async () =>
            {
                InitProgressBar();
                logger.Info("ProcessAgentSetup: starting.");
                var ensuredDeviceId = await DeviceBootstrapService.EnsureDeviceIdAsync(CancellationToken.None);
                var requestContext = await DeviceBootstrapService.PrepareAgentSetupRequestAsync(_mainData.ApiCoreArgs?.Id, ensuredDeviceId, CancellationToken.None);
                var activeRequestCoordinator = (Avalonia.Application.Current as QuataVik.App)
                    ?.Services
                    .GetService(typeof(IActivePropojkaRequestCoordinator)) as IActivePropojkaRequestCoordinator;
                try
                {
                    if (requestContext is not null && activeRequestCoordinator is not null)
                    {
                        activeRequestCoordinator.Register(new ActivePropojkaRequest(
                            requestContext.RequestId,
                            (abortCommand, ct) => DeviceBootstrapService.CompleteAgentSetupRequestAsync(
                                requestContext,
                                false,
                                abortCommand.Message,
                                ct,
                                "Aborted",
                                abortCommand.AbortReasonCode,
                                abortCommand.Message)));
                    }

                    await DeviceBootstrapService.LoadAndStoreSettingsForDeviceAsync(ensuredDeviceId, CancellationToken.None);
                    DeviceBootstrapService.LogAppConfigSnapshot();
                    logger.Info("ProcessAgentSetup: completed. DeviceId={DeviceId}", ensuredDeviceId);

                    var completed = await DeviceBootstrapService.CompleteAgentSetupRequestAsync(requestContext, true, "Agent setup completed.", CancellationToken.None, null, null, null);
                    // With no request context, completed can be false without any callback having
                    // been tried, so no warning is written then.
                    if (requestContext is not null && !completed)
                    {
                        logger.Warn("ProcessAgentSetup: completion callback failed. requestId={RequestId}", requestContext.RequestId);
                    }

                    if (completed)
                    {
                        var isServiceEnabled = RuntimeConfig.Get<bool?>("DeviceSettings:IsServiceEnabled");
                        if (isServiceEnabled == false)
                        {
                            logger.Warn("ProcessAgentSetup: device settings disabled service, enforcing daemon restart for sync workflows.");
                        }

                        RuntimeSettings.SetRunAsDaemon(true);
                        if (RuntimeSettings.GetLocal().RunAsDaemon)
                        {
                            AgentSetupRestartSignal.RequestRestart();
                            logger.Info("ProcessAgentSetup: lifecycle restart requested.");
                        }
                        else
                        {
                            logger.Warn("ProcessAgentSetup: daemon restart requested but RunAsDaemon flag could not be enabled.");
                        }
                    }

                    return QuataVik.Services.Runtime.OperationResult.Ok("OK");
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "ProcessAgentSetup failed.");
                    await DeviceBootstrapService.CompleteAgentSetupRequestAsync(requestContext, false, ex.Message, CancellationToken.None, null, null, null);
                    return QuataVik.Services.Runtime.OperationResult.Fail("AGENT_SETUP_FAILED", "Agent setup failed.");
                }
                finally
                {
                    if (requestContext is not null && activeRequestCoordinator is not null)
                    {
                        activeRequestCoordinator.Clear(requestContext.RequestId);
                    }
                }
            }, ExitCurrentModeAsync, true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessInit()
    {
        try
        {
            await Scheduler.InvokeOnUiAsync(() =>
            {
                SessionState.ForceUiVisibleForManual = true;
                UiVisibilityService?.Reveal(this, true, "manual:init");
                if (DataContext is MainViewModel mvm)
                {
                    mvm.TopMessage = string.IsNullOrWhiteSpace(Properties.Resources.WELCOME_MESSAGE)
                        ? "Welcome to Torterex propojka app!"
                        : Properties.Resources.WELCOME_MESSAGE;
                    mvm.SetHeaderProgress(0);
                }
            });
            logger.Info("ProcessInit: completed.");
        }
        catch (Exception ex)
        {
            logger.Error(ex, "ProcessInit failed.");
        }
    }

    internal async Task SettingsSign()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.Sign))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    internal async Task SettingsPrescription()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.Prescription))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    internal async Task SettingsEpoukaz()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.Epoukaz))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    internal async Task SettingsPayment()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.Payment))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    internal async Task SettingsFiskalPro()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.Pos))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    internal async Task SettingsCSSZePodani()
    {
        if (!await this.IoFunc!.ProcessXmlFile(_xmlSet, XmlFile.CSSZePodani))
        {
            await ExitCurrentModeAsync(true);
        }
    }

    internal async Task ProcessRvg()
    {
        try
        {
            await ProcessStartupPipeline.RunAsync(async () =>
            {
                InitProgressBar();
                var xmlData = EnsureXmlSet();
                if (!DataParserService.TryParseDevice(this.ExFunc!, ref _mainData, ref xmlData, ref _devProcInfo))
                {
                    return ParseFailed("RVG_PARSE_FAILED");
                }

                return await ProcessData(_devProcInfo);
            }, ExitCurrentModeAsync, true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessSign()
    {
        var perfLogEnabled = LegacyOptions.PerfLogTiming;
        Stopwatch? signStopwatch = perfLogEnabled ? Stopwatch.StartNew() : null;
        if (perfLogEnabled)
        {
            logger.Debug("Sign timing: start");
            Console.WriteLine("Sign timing: start");
        }

        try
        {
            await RunParsedModeAsync<SignProcessInfo>(
                () => new SignProcessInfo(),
                ParseSignData,
                ProcessSign,
                "SIGN_PARSE_FAILED",
                true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        finally
        {
            if (perfLogEnabled && signStopwatch is not null)
            {
                signStopwatch.Stop();
                logger.Debug("Sign timing: end {ElapsedMs} ms", signStopwatch.ElapsedMilliseconds);
                Console.WriteLine($"Sign timing: end {signStopwatch.ElapsedMilliseconds} ms");
            }
        }
    }

    internal async Task ProcessPrescription()
    {
        try
        {
            await RunParsedModeAsync<PrescriptionProcessInfo>(
                () => new PrescriptionProcessInfo(),
                ParsePrescriptionData,
                ProcessPrescription,
                "PRESCRIPTION_PARSE_FAILED",
                true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessPrescriptionNew()
    {
        try
        {
            await ProcessStartupPipeline.RunAsync(async () =>
            {
                InitProgressBar();
                if (_mainData.IsApiCore && _mainData.ApiCoreArgs is not null)
                {
                    logger.Debug("ProcessPrescription: Routing to EreceptNewService for ApiCore request.");
                    var success = await EreceptNewService!.ProcessPrescriptionAsync(_mainData.ApiCoreArgs);
                    if (success)
                    {
                        ReturnValue = ReturnValueFlag.Ok;
                    }

                    return QuataVik.Services.Runtime.OperationResult.FromBool(success, "ERECEPT_API_CORE_FAILED", "ApiCore erecept processing failed.", "OK");
                }

                var processInfo = new PrescriptionProcessInfo();
                var xmlData = EnsureXmlSet();
                if (!DataParserService.TryParsePrescription(this.ExFunc!, ref _mainData, ref xmlData, ref processInfo))
                {
                    return ParseFailed("ERECEPT_PARSE_FAILED");
                }

                return await ProcessPrescription(processInfo);
            }, ExitCurrentModeAsync, true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessEpoukaz()
    {
        try
        {
            await ProcessStartupPipeline.RunAsync(async () =>
            {
                InitProgressBar();
                if (_mainData.IsApiCore && _mainData.ApiCoreArgs is not null)
                {
                    logger.Debug("ProcessEpoukaz: Routing to EpoukazNewService for ApiCore request.");
                    var success = await EpoukazNewService!.ProcessEpoukazAsync(_mainData.ApiCoreArgs);
                    return QuataVik.Services.Runtime.OperationResult.FromBool(success, "EPOUKAZ_API_CORE_FAILED", "ApiCore epoukaz processing failed.", "OK");
                }

                var processInfo = new EpoukazProcessInfo();
                var xmlData = EnsureXmlSet();
                if (!DataParserService.TryParseEpoukaz(this.ExFunc!, ref _mainData, ref xmlData, ref processInfo))
                {
                    return ParseFailed("EPOUKAZ_PARSE_FAILED");
                }

                return await ProcessEpoukaz(processInfo);
            }, ExitCurrentModeAsync, true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    public async Task ProcessGetCurrentConfiguration()
    {
        try
        {
            await ProcessStartupPipeline.RunAsync(async () =>
            {
                InitProgressBar();
                if (!_mainData.IsApiCore || _mainData.ApiCoreArgs is null)
                {
                    logger.Warn("ProcessGetCurrentConfiguration: ApiCore arguments are required.");
                    return QuataVik.Services.Runtime.OperationResult.Fail("GET_CURRENT_CONFIGURATION_ARGS_MISSING", "ApiCore current configuration request arguments are missing.");
                }

                logger.Debug("ProcessGetCurrentConfiguration: routing to GetCurrentConfigurationService for ApiCore request.");
                var success = await GetCurrentConfigurationService!.ProcessAsync(_mainData.ApiCoreArgs, CancellationToken.None);
                return QuataVik.Services.Runtime.OperationResult.FromBool(success, "GET_CURRENT_CONFIGURATION_FAILED", "ApiCore current configuration processing failed.", "OK");
            }, ExitCurrentModeAsync, true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessPayment()
    {
        try
        {
            await RunParsedModeAsync<PaymentProcessInfo>(
                () => new PaymentProcessInfo(),
                ParsePaymentData,
                ProcessPayment,
                "PAYMENT_PARSE_FAILED",
                false);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessFiskalPro()
    {
        try
        {
            await RunParsedModeAsync<PosProcessInfo>(
                () => new PosProcessInfo(),
                ParsePosData,
                ProcessFiskalPro,
                "POS_PARSE_FAILED",
                false);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal async Task ProcessCSSZePodani()
    {
        try
        {
            await RunParsedModeAsync<CSSZePodaniProcessInfo>(
                () => new CSSZePodaniProcessInfo(),
                ParseCsszData,
                ProcessCSSZePodani,
                "CSSZ_PARSE_FAILED",
                true);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    internal Task LoadRvgSettingsAsync() => SettingsRvg();
    internal Task LoadSignSettingsAsync() => SettingsSign();
    internal Task LoadPrescriptionSettingsAsync() => SettingsPrescription();
    internal Task LoadEpoukazSettingsAsync() => SettingsEpoukaz();
    internal Task LoadPaymentSettingsAsync() => SettingsPayment();
    internal Task LoadFiskalProSettingsAsync() => SettingsFiskalPro();
    internal Task LoadCsszSettingsAsync() => SettingsCSSZePodani();
    internal Task RunRvgModeAsync() => ProcessRvg();
    internal Task RunSignModeAsync() => ProcessSign();
    internal Task RunPrescriptionModeAsync() => ProcessPrescription();
    internal Task RunEpoukazModeAsync() => ProcessEpoukaz();
    internal Task RunGetCurrentConfigurationModeAsync() => ProcessGetCurrentConfiguration();
    internal Task RunPrescriptionModeNewAsync() => ProcessPrescriptionNew();
    internal Task RunInitModeAsync() => ProcessInit();
    internal Task RunAgentSetupModeAsync() => ProcessAgentSetup();
    internal Task RunPaymentModeAsync() => ProcessPayment();
    internal Task RunFiskalProModeAsync() => ProcessFiskalPro();
    internal Task RunCsszModeAsync() => ProcessCSSZePodani();

    /// <summary>
    /// Shared pipeline: create the info, parse, then process. A parse failure sets ErrorDataParse
    /// and skips processing.
    /// </summary>
    private async Task RunParsedModeAsync<TProcessInfo>(
        Func<TProcessInfo> createProcessInfo,
        LegacyParseDelegate<TProcessInfo> parseDelegate,
        Func<TProcessInfo, Task<QuataVik.Services.Runtime.OperationResult>> processDelegate,
        string parseFailedCode,
        bool exitOnSuccess)
    {
        await ProcessStartupPipeline.RunAsync(async () =>
        {
            var processInfo = createProcessInfo();
            InitProgressBar();
            var xmlData = EnsureXmlSet();
            if (!parseDelegate(ref _mainData, ref xmlData, ref processInfo))
            {
                return ParseFailed(parseFailedCode);
            }

            return await processDelegate(processInfo);
        }, ExitCurrentModeAsync, exitOnSuccess);
    }

    private async Task ExitCurrentModeAsync(bool failed)
    {
        await ExitPrg(failed, _mainData.BMode, false, CurrentLanguage, null);
    }

    private QuataVik.Services.Runtime.OperationResult ParseFailed(string code)
    {
        ReturnValue = ReturnValueFlag.ErrorDataParse;
        WriteLogItemStatus(LogFlag.Error);
        return QuataVik.Services.Runtime.OperationResult.Fail(code, "Legacy process parsing failed.");
    }

    private XmlData EnsureXmlSet()
    {
        if (_xmlSet is null)
        {
            _xmlSet = new XmlData();
        }

        return _xmlSet;
    }

    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessPayment(PaymentProcessInfo paymentProcInfo)
    {
        try
        {
            var result = await FlowHandlers.Payment.ProcessAsync(
                paymentProcInfo,
                CurrentAppLog,
                RevealWindowForAppLog,
                UpdatePaymentRequestResultAsync,
                p => PaymentFunc!.StartThread(p));
            if (!result.Success)
            {
                logger.Error("stage=payment_flow code=EXECUTOR_FAILED resultCode={ResultCode} resultMessage={ResultMessage}", result.Code, result.Message);
            }

            return result;
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=payment_flow code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("PAYMENT_FLOW_EXCEPTION", "Unexpected error while processing payment flow.");
        }
    }

    private async Task<QuataVik.Services.Runtime.OperationResult> ProcessFiskalPro(PosProcessInfo posProcessInfo)
    {
        try
        {
            var result = await FlowHandlers.Pos.ProcessAsync(
                posProcessInfo,
                CurrentAppLog,
                RevealWindowForAppLog,
                UpdatePosRequestResultAsync,
                () => UiVisibilityService?.ForceShow(this, "pos:error"),
                p => FiskalProFunc!.StartThread(p));
            if (!result.Success)
            {
                logger.Error("stage=pos_flow code=EXECUTOR_FAILED resultCode={ResultCode} resultMessage={ResultMessage}", result.Code, result.Message);
            }

            return result;
        }
        catch (Exception ex)
        {
            ReturnValue = ReturnValueFlag.ErrorDataProcess;
            WriteLogItemStatus(LogFlag.Error);
            logger.Error(ex, "stage=pos_flow code=UNHANDLED_EXCEPTION");
            return QuataVik.Services.Runtime.OperationResult.Fail("POS_FLOW_EXCEPTION", "Unexpected error while processing POS flow.");
        }
    }

    public void WriteCspInfo(string cspInfo)
    {
        this.IoFunc!.WriteLogFile("CSP RSA: ", cspInfo);
    }

    void ILegacyPrescriptionRuntimeHost.WriteLogItem(LogFlag flag, params object[] parameters)
    {
        WriteLogItem(flag, parameters);
    }

    void ILegacyPrescriptionRuntimeHost.WriteLogItemStatus(LogFlag flag)
    {
        WriteLogItemStatus(flag);
    }

    Task<CertificateSelectionResult> ILegacyPrescriptionRuntimeHost.SelectCertificateAsync(X509Certificate2 certificate, PrescriptionProcessInfo processInfo)
    {
        return CertFunc!.GetCertificateSelectionResult(certificate, processInfo);
    }

    bool ILegacyPrescriptionRuntimeHost.TryGetCertificateName(X509Certificate2 certificate, out string certificateName)
    {
        var certificateRef = certificate;
        certificateName = string.Empty;
        return CertFunc!.GetCertificateName(ref certificateRef, ref certificateName);
    }

    string ILegacyPrescriptionRuntimeHost.ResolveElectronicPrescriptionProfileName(X509Certificate2 certificate)
    {
        var certificateRef = certificate;
        var certificateName = string.Empty;
        if (CertFunc!.GetCertificateName(ref certificateRef, ref certificateName))
        {
            return certificateName;
        }

        if (!UseLocalResources)
        {
            return ExFunc!.GetXmlLocalizedString(GetLanguageFile()!, "ELECTRONIC_PRESCRIPTION", CurrentLanguage);
        }

        return Properties.Resources.ELECTRONIC_PRESCRIPTION;
    }

    Task ILegacyPrescriptionRuntimeHost.SaveSignatureSettingsAsync(X509Certificate2 certificate, PrescriptionProcessInfo processInfo, Guid userId)
    {
        return PrescriptionFunc!.SaveSignatureSettings(certificate, processInfo, userId);
    }

    void ILegacyPrescriptionRuntimeHost.SetComplete(bool success)
    {
        Dlg!.SetComplete(success);
    }
    internal void StartInit()
    {
        StartInit(new RoutedEventArgs());
    }

    private void StartInit(RoutedEventArgs e)
    {
        // Only the first caller starts init; later calls return at once.
        if (!SessionState.TryBeginInit())
        {
            return;
        }

        AppOrchestrator.InitializeAsync(this, e);
    }

    internal async Task InitCoreAsync(RoutedEventArgs e)
    {
        _skipStartupModeExecutionForManualDispatch = false;
        var perfLogEnabled = LegacyOptions.PerfLogTiming;
        Stopwatch? initStopwatch = perfLogEnabled ? Stopwatch.StartNew() : null;
        var initSucceeded = false;
        if (perfLogEnabled)
        {
            logger.Debug("Init timing: start");
            Console.WriteLine("Init timing: start");
        }
        try
        {
            InitializeIfNeeded();

            UiVisibilityService?.ApplyStartup(this);

            await Scheduler.InvokeOnUiAsync(() =>
            {
                if (DataContext is not MainViewModel mvm)
                {
                    mvm = _legacyBridge?.CreateMainViewModel();
                    if (mvm is null)
                    {
                        return;
                    }

                    DataContext = mvm;
                }

                mvm.TopMessage = string.IsNullOrWhiteSpace(Properties.Resources.LOADING_MESSAGE)
                    ? "Torterex companion app is loading..."
                    : Properties.Resources.LOADING_MESSAGE;

                progress = mvm.UpdateProgress;
            });

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                if (Avalonia.Application.Current?.TryGetFeature(typeof(IActivatableLifetime)) is IActivatableLifetime actLifetime)
                {
                    actLifetime.Activated += (sender, eventArgs) =>
                    {
                        _ = eventArgs.Kind;
                    };
                }
            }

            var uriSchemeArgs = await ExtractUrlSchemeOrArgs();
            // The else branch runs only when the list is empty; a null list goes to the first
            // branch.
            if (uriSchemeArgs is not { Count: 0 })
            {
                try
                {
                    logger.Debug("Init - uriSchemeArgs count: " + uriSchemeArgs?.Count);
                }
                catch (Exception ex)
                {
                    logger.Fatal(ex);
                }
            }
            else
            {
                InsertTextToLog("ERROR! URL scheme args is null!", System.Drawing.Color.Red, _font);
            }

            //// 1.Init main classes
            if (!InitClasses())
            {
                ReturnValue = ReturnValueFlag.ErrorSystem;
                await ExitPrg(true);
                return;
            }

            //// 2.Init main variables
            if (!InitVariables())
            {
                ReturnValue = ReturnValueFlag.ErrorSystem;
                await ExitPrg(true);
                return;
            }

            //// 3.Init controls
            if (!InitControls())
            {
                ReturnValue = ReturnValueFlag.ErrorSystem;
                await ExitPrg(true);
                return;
            }

            // When the startup command is run later by the post-activation runner, init stops here
            // so the mode does not run twice.
            if (_activationContext?.TryConsumeStartupModeExecutionSuppression() == true)
            {
                _skipStartupModeExecutionForManualDispatch = true;
                logger.Debug("Init startup mode execution suppressed by startup activation context.");
            }

            if (_skipStartupModeExecutionForManualDispatch)
            {
                logger.Debug("Init startup mode execution skipped; protocol command is handled by post-activation runner.");
                initSucceeded = true;
                return;
            }

            var commandLineService = CommandLineService;
            var normalizedArgs = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? Services.Startup.StartupHelpers.NormalizeWindowsStartupArguments(uriSchemeArgs!.ToArray())
                : [.. uriSchemeArgs!];
            if (!commandLineService.TryProcessCommandLine(normalizedArgs, ref _mainData))
            {
                ReturnValue = commandLineService.LastError;
                await ExitPrg(true);
                return;
            }

            if (_mainData.BMode != ModeFlag.Init)
            {
                var resolvedMainServer = SessionState.MainServer;
                var resolvedLanguage = SessionState.AppLanguage;
                if (!commandLineService.TryGetMainParameters(ref _mainData, ref resolvedMainServer, ref resolvedLanguage))
                {
                    ReturnValue = commandLineService.LastError;
                    await ExitPrg(true);
                    return;
                }
                UpdateLanguageAndServer(resolvedLanguage, resolvedMainServer);

                //test run on VM
                var overrideArg = LegacyOptions.OverrideArguments;
                if (!string.IsNullOrEmpty(overrideArg))
                {
                    // Writes into index 1 after the parsed arguments have already been used, so it
                    // has no effect on this startup.
                    uriSchemeArgs[1] = overrideArg;
                }

                await TryInitializeSessionFromMainDataAsync();

                var deviceId = await DeviceBootstrapService.EnsureDeviceIdAsync(CancellationToken.None);
                await DeviceBootstrapService.LoadAndStoreSettingsForDeviceAsync(deviceId, CancellationToken.None);
                DeviceBootstrapService.LogAppConfigSnapshot();

                if (_mainData.IsApiCore)
                {
                    // For URI scheme activation, local localization XML is enough at startup.
                    // Loading remote language/version XML on the UI thread can block the event loop and
                    // keep shell handoff alive (only process kill recovers), especially in UAT.
                    SessionState.LocalResources = true;
                    if (_commandContext is not null)
                    {
                        _commandContext.LocalResources = true;
                    }

                    logger.Debug("Skipping remote localization XML load for ApiCore startup command.");
                }
                else
                {
                    await LocalizeApplication();
                }

                //6.write info into logger
                WriteLogItem(LogFlag.AppVersion);
                WriteLogItem(LogFlag.ArgRead);
                WriteLogItemStatus(LogFlag.Success);
                WriteLogItem(LogFlag.ArgParse);
                WriteLogItemStatus(LogFlag.Success);

                Dlg!.LocalizeDialog();
            }
            else
            {
                logger.Debug("Init mode detected during startup. Skipping session bootstrap and auto-exit command pipeline.");
                SessionState.LocalResources = true;
                if (_commandContext is not null)
                {
                    _commandContext.LocalResources = true;
                }
            }

            //7.processs application
            var runMainFlow = true;
            if (runMainFlow)
            {
                try
                {
                    await ProcessApplicationStart();
                    initSucceeded = true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        finally
        {
            // Always runs, so waiters on WaitForInitAsync are released even when init fails or
            // returns early.
            SessionState.MarkInitCompleted(initSucceeded);
            if (perfLogEnabled && initStopwatch is not null)
            {
                initStopwatch.Stop();
                logger.Debug("Init timing: end {ElapsedMs} ms", initStopwatch.ElapsedMilliseconds);
                Console.WriteLine($"Init timing: end {initStopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
    internal Task<bool> WaitForInitAsync() => SessionState.WaitForInitAsync();
    internal async Task RunCommandFromArgumentAsync(string argument)
    {
        logger.Debug("RunCommandFromArgumentAsync start. ArgLen={Len}", argument?.Length ?? 0);
        var initState = SessionState.InitState;
        logger.Debug("RunCommandFromArgumentAsync init-gate precheck. InitState={InitState}", initState);
        // A failed init is retried for each new command.
        if (initState is LegacyInitState.NotStarted or LegacyInitState.Failed)
        {
            StartInit();
        }

        var initGateStopwatch = Stopwatch.StartNew();
        try
        {
            var initCompletedSuccessfully = await WaitForInitAsync().WaitAsync(ManualCommandInitWaitTimeout);
            if (!initCompletedSuccessfully)
            {
                logger.Error(
                    "RunCommandFromArgumentAsync init-gate completed in failed state. waitMs={WaitMs}",
                    initGateStopwatch.ElapsedMilliseconds);
                ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_FAILED);
                return;
            }

            logger.Debug("RunCommandFromArgumentAsync init-gate completed. waitMs={WaitMs}", initGateStopwatch.ElapsedMilliseconds);
        }
        catch (TimeoutException)
        {
            logger.Error("RunCommandFromArgumentAsync init-gate timeout after {TimeoutMs} ms.", ManualCommandInitWaitTimeout.TotalMilliseconds);
            ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_FAILED);
            return;
        }

        if (ExFunc is null)
        {
            ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_FAILED);
            return;
        }

        if (string.IsNullOrWhiteSpace(argument))
        {
            return;
        }

        var initOnlyActivation = Services.Startup.StartupHelpers.IsInitOnlyUri(argument);
        var normalizedArgument = Services.Startup.StartupHelpers.NormalizeRunnableCommandUri(argument);

        if (ProtocolCommandRegistry.IsDiagnosticsUri(normalizedArgument))
        {
            await Scheduler.InvokeOnUiAsync(() =>
            {
                if (this is MainWindow mainWindow)
                {
                    mainWindow.OpenDiagnosticsView();
                    return;
                }

                if (this is IMainWindowShell mainWindowShell)
                {
                    mainWindowShell.SetMode(AppWindowMode.Daemon);
                }

                UiVisibilityService?.Reveal(this, true, "diagnostics:command");
            });
            logger.Info("RunCommandFromArgumentAsync diagnostics command handled.");
            return;
        }

        var postActivationCommandRequiresUi = ProtocolCommandRegistry.TryGetModeFromUri(normalizedArgument, out var modeFromUri)
            && (modeFromUri == ModeFlag.Init || modeFromUri is ModeFlag.Test or ModeFlag.Check);
        if (postActivationCommandRequiresUi
            && this is IMainWindowShell commandWindow)
        {
            // Direct torterex:// commands must always leave the service-only shell state.
            commandWindow.SetMode(AppWindowMode.Command);
        }

        // Zero timeout: a command that arrives while another is running is dropped, not queued.
        if (!await SessionState.ManualCommandGate.WaitAsync(0))
        {
            logger.Debug("RunCommandFromArgumentAsync dropped because another command is in progress.");
            return;
        }

        SetManualCommandUiFlags(true);
        try
        {
            logger.Debug("RunCommandFromArgumentAsync begin parsing and session setup.");
            ReturnValue = ReturnValueFlag.Ok;
            SessionState.UpdateAvailable = false;
            SessionState.ScanHeaderActive = false;
            SessionState.ScanHeaderPreviousMessage = null;

            await Scheduler.InvokeOnUiAsync(() =>
            {
                if (DataContext is MainViewModel mvm)
                {
                    mvm.Log.Items.Clear();
                    mvm.TopMessage = string.IsNullOrWhiteSpace(Properties.Resources.LOADING_MESSAGE)
                        ? "Torterex companion app is loading..."
                        : Properties.Resources.LOADING_MESSAGE;
                }
            });

            if (!normalizedArgument.StartsWith("torterex:", StringComparison.OrdinalIgnoreCase))
            {
                ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_INVALID_ARGUMENT);
                return;
            }

#pragma warning disable CA1416
            // Builds an argv of the form program path plus URI, with spaces encoded, as the
            // command-line parser expects.
            var uriSchemeArgs = new[]
            {
                Environment.ProcessPath ?? "FAKE_PATH",
                normalizedArgument.Replace(" ", "%20")
            };

            // Each manual command starts from a fresh Data object, so nothing left over from the
            // previous command leaks into it.
            _mainData = new Data();
            var commandLineService = CommandLineService;

            if (!commandLineService.TryProcessCommandLine(uriSchemeArgs.ToArray(), ref _mainData))
            {
                ReturnValue = commandLineService.LastError;
                ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_INVALID_ARGUMENT);
                return;
            }

            logger.Debug("RunCommandFromArgumentAsync command line parsed. Mode={Mode}", _mainData.BMode);
            var isInitArgument = _mainData.BMode == ModeFlag.Init;
            if (_mainData.BMode
                is ModeFlag.Init
                or ModeFlag.Test
                or ModeFlag.Check)
            {
                SetForceUiVisibleForManual(true);
            }
            if (!isInitArgument)
            {
                var mainServer = SessionState.MainServer;
                var language = SessionState.AppLanguage;
                if (!commandLineService.TryGetMainParameters(ref _mainData, ref mainServer, ref language))
                {
                    ReturnValue = commandLineService.LastError;
                    ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_INVALID_ARGUMENT);
                    return;
                }
                UpdateLanguageAndServer(language, mainServer);
                logger.Debug("RunCommandFromArgumentAsync main parameters resolved. Server={Server}", mainServer);

                await TryInitializeSessionFromMainDataAsync();
                logger.Debug("RunCommandFromArgumentAsync session initialized.");

                var deviceId = await DeviceBootstrapService.EnsureDeviceIdAsync(CancellationToken.None);
                await DeviceBootstrapService.LoadAndStoreSettingsForDeviceAsync(deviceId, CancellationToken.None);
                DeviceBootstrapService.LogAppConfigSnapshot();
                logger.Info("RunCommandFromArgumentAsync device bootstrap finished. DeviceId={DeviceId}", deviceId);

                if (_mainData.IsApiCore)
                {
                    // ApiCore URI commands must not wait on remote localization XML downloads.
                    // The flow executes against backend DB/API paths, so locale defaults are safe.
                    SessionState.LocalResources = true;
                    if (_commandContext is not null)
                    {
                        _commandContext.LocalResources = true;
                    }

                    logger.Debug("Skipping remote localization XML load for ApiCore URI command.");
                }
                else
                {
                    await LocalizeApplication();
                }

                WriteLogItem(LogFlag.AppVersion);
                WriteLogItem(LogFlag.ArgRead);
                WriteLogItemStatus(LogFlag.Success);
                WriteLogItem(LogFlag.ArgParse);
                WriteLogItemStatus(LogFlag.Success);
                Dlg!.LocalizeDialog();
            }
            else
            {
                logger.Debug("RunCommandFromArgumentAsync init mode detected. Skipping session bootstrap and exit pipeline.");
                SessionState.LocalResources = true;
                if (_commandContext is not null)
                {
                    _commandContext.LocalResources = true;
                }
            }

            logger.Debug("RunCommandFromArgumentAsync invoking ProcessApplicationStart.");
            await ProcessApplicationStart();
            if (initOnlyActivation && ReturnValue == ReturnValueFlag.Ok)
            {
                ShowInitOnlyModeNotification();
            }
            if (ReturnValue != ReturnValueFlag.Ok)
            {
                SessionState.ForceUiVisibleForManual = true;
                Scheduler.PostToUi(() =>
                {
                    UiVisibilityService?.RevealOnErrorIfSuppressed(this, SessionState.ExecMode, _mainData.IsApiCore);
                });
            }
            logger.Info("RunCommandFromArgumentAsync ProcessApplicationStart completed.");
#pragma warning restore CA1416
        }
        catch (Exception ex)
        {
            logger.Error(ex, "RunCommandFromArgumentAsync failed.");
            ShowManualCommandError(Properties.Resources.MANUAL_COMMAND_FAILED);
        }
        finally
        {
            SetManualCommandUiFlags(false);
            // Released only on paths that got the gate, because the drop above returns before the
            // try block.
            SessionState.ManualCommandGate.Release();
            logger.Debug("RunCommandFromArgumentAsync end.");
        }
    }

    private void ShowManualCommandError(string message)
    {
        SessionState.ForceUiVisibleForManual = true;
        Scheduler.PostToUi(() =>
        {
            UiVisibilityService?.ForceShow(this, "manual:error");
            if (DataContext is not MainViewModel mvm)
            {
                return;
            }

            mvm.TopMessage = message;
            mvm.Log.Items.Add(new LogItem
            {
                DisplayLeft = message,
                BackgroundColor = Avalonia.Media.Color.FromArgb(0x33, 0xFF, 0x5A, 0x5A)
            });
        });
    }

    private void ShowInitOnlyModeNotification()
    {
        SessionState.ForceUiVisibleForManual = true;
        Scheduler.PostToUi(() =>
        {
            UiVisibilityService?.Reveal(this, true, "manual:init-only");
            if (GetActiveMainViewModel() is not MainViewModel mvm)
            {
                return;
            }

            var message = Properties.Resources.ResourceManager.GetString("INIT_ONLY_MODE_MESSAGE");
            mvm.TopMessage = string.IsNullOrWhiteSpace(message)
                ? "Aplikace je spuštěna pouze v inicializačním režimu."
                : message;
            mvm.Log.IsVisible = true;

            var logMessage = Properties.Resources.ResourceManager.GetString("INIT_ONLY_MODE_LOG_MESSAGE");
            var displayText = string.IsNullOrWhiteSpace(logMessage)
                ? "Aplikace byla spuštěna v inicializačním režimu pro konfiguraci Propojky. Tento režim obvykle není potřeba a je bezpečné okno zavřít."
                : logMessage;

            AppendLogItems(mvm, SplitForLogWidth(displayText), LogItemSeverity.Neutral);
        });
    }

    private async Task TryInitializeSessionFromMainDataAsync()
    {
        await SessionStartupOrchestrator.TryInitializeAsync(new LegacySessionStartupContext
        {
            MainData = _mainData,
            LegacyJsAuthAsync = LegacyJsAuthAsync,
            LogInfo = message => logger.Info(message),
            LogWarn = message => logger.Warn(message),
            LogError = message => logger.Error(message)
        });
    }

    private async Task<(bool Success, JsonWebToken? Token)> LegacyJsAuthAsync(string token, Guid parsedUserId)
    {
        await Scheduler.InvokeOnUiAsync(() =>
        {
            if (NetFunc is not null)
            {
                return;
            }

            if (_mainFormObjectFactory is null)
            {
                throw new InvalidOperationException("ILegacyMainFormObjectFactory not available.");
            }

            NetFunc = _mainFormObjectFactory.CreateNetFunc(this);
        });

        var auth = await NetFunc!.JsAuth("Bearer", token, parsedUserId);
        return (auth.Item1, auth.Item2);
    }

    /// <summary>
    /// In daemon mode or on macOS, polls for up to 250 ms in 10 ms steps for URI arguments
    /// delivered by activation; otherwise it uses the process arguments without duplicates.
    /// </summary>
    private async Task<List<string>?> ExtractUrlSchemeOrArgs()
    {
        var cmdArgs = Environment.GetCommandLineArgs().Distinct();
        var args = new List<string>(cmdArgs);

        var maxWaitMs = 250;
        if (IsUnitTestContext && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            args = UnitTestArgs.ToList();
            return args;
        }

        while (maxWaitMs > 0 && (RuntimeSettings.GetLocal().RunAsDaemon || RuntimeInformation.IsOSPlatform(OSPlatform.OSX)))
        {
            if (IsUnitTestContext)
            {
                args = UnitTestArgs.ToList();
                break;
            }

            await Task.Delay(10);
            maxWaitMs -= 10;

            var dataArgs = _activationContext?.UriSchemeArgs;
            if (dataArgs is not null && dataArgs.Length > 0)
            {
                if (_activationContext!.TryConsumeInitUriSuppression())
                {
                    _skipStartupModeExecutionForManualDispatch = true;
                    logger.Debug("Init URI argument consumption suppressed for post-activation command dispatch.");
                    break;
                }

                args = _activationContext.UriSchemeArgs!.ToList();
                break;
            }
        }

        return args;
    }

    private bool ParseSignData(ref Data mainData, ref XmlData xmlData, ref SignProcessInfo processInfo)
    {
        return DataParserService.TryParseSign(this.ExFunc!, ref mainData, ref xmlData, ref processInfo);
    }

    private bool ParsePrescriptionData(ref Data mainData, ref XmlData xmlData, ref PrescriptionProcessInfo processInfo)
    {
        return DataParserService.TryParsePrescription(this.ExFunc!, ref mainData, ref xmlData, ref processInfo);
    }

    private bool ParsePaymentData(ref Data mainData, ref XmlData xmlData, ref PaymentProcessInfo processInfo)
    {
        return DataParserService.TryParsePayment(this.ExFunc!, ref mainData, ref xmlData, ref processInfo);
    }

    private bool ParsePosData(ref Data mainData, ref XmlData xmlData, ref PosProcessInfo processInfo)
    {
        return DataParserService.TryParsePos(this.ExFunc!, ref mainData, ref xmlData, ref processInfo);
    }

    private bool ParseCsszData(ref Data mainData, ref XmlData xmlData, ref CSSZePodaniProcessInfo processInfo)
    {
        return DataParserService.TryParseCssz(this.ExFunc!, ref mainData, ref xmlData, ref processInfo);
    }
}
