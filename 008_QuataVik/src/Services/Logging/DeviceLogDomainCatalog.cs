/*
 * Maps named log domains such as "S3.Aws" or "Startup" to lists of NLog logger-name patterns, so
 * one configured override can target a whole area of the application by a single key. The fixed
 * list is built once and then indexed by key, ignoring case. TryResolvePatterns looks a trimmed
 * key up in that index, and GetDefinitions returns the list in declared order. Domains are flat
 * entries: the code does not link a dotted key like "S3.Watcher" to "S3". The same logger pattern
 * can appear under several domains, as "QuataVik.Legacy.DaemonInitializer" does under "Startup"
 * and "Startup.Daemon".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataVik.Services.Logging;

/// <summary>
/// One named domain. Key is the lookup name and Description is free text. LoggerPatterns holds NLog
/// logger-name patterns in which "*" matches any run of characters, so "QuataVik.Services.S3*" also
/// covers "QuataVik.Services.S3WatchRuntime", while a pattern without a wildcard names one logger
/// exactly.
/// </summary>
internal sealed record DeviceLogDomainDefinition(
    string Key,
    string Description,
    IReadOnlyList<string> LoggerPatterns);

/// <summary>
/// Holds no mutable state: both fields are read-only and are filled once during type
/// initialization.
/// </summary>
internal static class DeviceLogDomainCatalog
{
    /// <summary>
    /// Entries are kept in the order written, and GetDefinitions returns them in that order;
    /// lookups do not depend on it. Keys must stay unique ignoring case, because the dictionary
    /// below is built from this list and a duplicate would make type initialization throw. The
    /// "General" entry maps to "*", so an override on it reaches every logger.
    /// </summary>
    private static readonly IReadOnlyList<DeviceLogDomainDefinition> Definitions =
    [
        new(
            "General",
            "Whole application catch-all. Prefer using the global LogLevel for this.",
            ["*"]),
        new(
            "Startup",
            "Boot sequence, lifecycle orchestration, and program entry/bootstrap logs.",
            [
                "QuataVik.Desktop.Program*",
                "QuataVik.Desktop.Bootstrap.*",
                "QuataVik.Services.Startup.*",
                "QuataVik.Legacy.DaemonInitializer",
                "QuataVik.Infrastructure.Windows.SingleInstanceWindows"
            ]),
        new(
            "Startup.Activation",
            "Protocol activation and startup invocation guard behavior.",
            [
                "QuataVik.Services.Startup.ActivationService",
                "QuataVik.Services.Startup.CommandInvocationGuard"
            ]),
        new(
            "Startup.Daemon",
            "Daemon host, realtime client, background supervision, and daemon view.",
            [
                "QuataVik.Services.Startup.Daemon*",
                "QuataVik.Legacy.DaemonInitializer",
                "QuataVik.Views.DaemonView"
            ]),
        new(
            "Startup.Update",
            "Update orchestration and feed/settings update pipelines.",
            [
                "QuataVik.Services.Startup.UpdateOrchestrator",
                "QuataVik.Services.Update.*",
                "QuataVik.Desktop.Bootstrap.AppBootstrapper"
            ]),
        new(
            "App",
            "Avalonia application lifetime activation and shutdown handlers.",
            ["QuataVik.App"]),
        new(
            "Windows",
            "Windows-specific bootstrap/orchestration helpers.",
            ["QuataVik.Infrastructure.Windows.*"]),
        new(
            "S3",
            "S3 sync + watcher pipeline across MinIO and AWS providers, and the S3 browser screen.",
            [
                "MinIOS3.*",
                "QuataVik.Services.S3*",
                "QuataVik.Services.Watcher*",
                "QuataVik.Services.Storage.Providers.AwsS3.*",
                "QuataVik.Services.LocalFileSyncMetadata",
                "QuataVik.Services.Metadata.*",
                "QuataVik.Services.Import.*",
                "QuataVik.Services.Configuration.ProfileFolderResolver",
                "QuataVik.ViewModels.S3BrowserViewModel"
            ]),
        new(
            "S3.Watcher",
            "Directory/file watcher scheduling, transport, and completion processing.",
            [
                "QuataVik.Services.Watcher*",
                "QuataVik.Services.S3WatchRuntime"
            ]),
        new(
            "S3.Minio",
            "Legacy MinIO provider and MinIO-centric sync paths.",
            ["MinIOS3.*"]),
        new(
            "S3.Aws",
            "AWS S3 provider implementation paths.",
            ["QuataVik.Services.Storage.Providers.AwsS3.*"]),
        new(
            "S3.Session",
            "S3 auth/session repair and bootstrap session preparation.",
            [
                "QuataVik.Services.Session.S3SessionRepairService",
                "QuataVik.Services.Legacy.LegacyDeviceBootstrapService"
            ]),
        new(
            "S3.Thumbs",
            "Thumbnail and DICOM rendering diagnostics used by watcher post-processing.",
            ["QuataVik.Services.Thumbs"]),
        new(
            "S3.VaTech",
            "VaTech bridge lookup and the imaging metadata/patient-identifier extraction sources used for pairing.",
            [
                "QuataVik.Services.VaTechBridgeClient",
                "QuataVik.Services.VaTechPatientIdentifierExtractor",
                "QuataVik.Services.TiffVixWinMetadataSourceExtractor"
            ]),
        new(
            "ApiCore",
            "ApiCore HTTP transport and legacy API client requests.",
            [
                "QuataVik.Services.AuditSnapshotPublisher",
                "QuataVik.Services.Api.*",
                "QuataVik.Services.Legacy.ApiClients.*",
                "QuataVik.Services.Legacy.LegacyApiRequestExecutor"
            ]),
        new(
            "ApiCore.Auth",
            "Auth bootstrap/token lifecycle and S3 auth repair operations.",
            [
                "QuataVik.Services.Legacy.AuthBootstrapService",
                "QuataVik.Services.Session.S3SessionRepairService"
            ]),
        new(
            "NewExt",
            "New command-mode workflows (ePrescription/ePoukaz/get-current-configuration).",
            ["QuataVik.NewExtLogic.*"]),
        new(
            "NewExt.Epoukaz",
            "New ePoukaz command workflow and envelope signing flow.",
            ["QuataVik.NewExtLogic.EpoukazNewService"]),
        new(
            "NewExt.Prescription",
            "New ePrescription command workflow and XML signature processing.",
            ["QuataVik.NewExtLogic.EreceptNewService"]),
        new(
            "NewExt.GetCurrentConfiguration",
            "GetCurrentConfiguration command execution/completion flow.",
            ["QuataVik.NewExtLogic.GetCurrentConfigurationService"]),
        new(
            "Runtime",
            "Runtime utility coordinators/process launches and async command wrappers.",
            [
                "QuataVik.Services.Runtime.*",
                "QuataVik.Services.AsyncCommand"
            ]),
        new(
            "UI",
            "Main window/view visibility and UI mode transitions.",
            [
                "QuataVik.Services.UI.*",
                "QuataVik.Views.MainWindow",
                "QuataVik.Views.QuitConfirmWindow"
            ]),
        new(
            "Legacy",
            "Legacy workflows and adapters across command mode handlers.",
            [
                "QuataVik.Legacy.*",
                "QuataVik.Services.Legacy.*"
            ]),
        new(
            "Legacy.Payment",
            "Legacy payment flows and transport orchestration.",
            ["QuataVik.Legacy.Payment.*"]),
        new(
            "Legacy.Fiskal",
            "Legacy fiskal workflows and terminal transport paths.",
            ["QuataVik.Legacy.Fiskal.*"]),
        new(
            "Legacy.Sign",
            "Legacy signing workflows and signature pipelines.",
            ["QuataVik.Legacy.Sign.*"])
    ];

    /// <summary>
    /// Static initializers run in textual order, so this field must stay below Definitions, which
    /// it reads. The OrdinalIgnoreCase comparer lets "s3.aws" and "S3.AWS" both find the "S3.Aws"
    /// entry.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, DeviceLogDomainDefinition> DefinitionsByKey =
        Definitions.ToDictionary(def => def.Key, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// When the key names a domain, returns true with that domain's own pattern list. Otherwise it
    /// returns false and an empty array rather than null, so callers can iterate the result either
    /// way.
    /// </summary>
    internal static bool TryResolvePatterns(string key, out IReadOnlyList<string> loggerPatterns)
    {
        // Surrounding whitespace is dropped, so " S3 " resolves like "S3". The key must not be
        // null, since Trim is called on it directly.
        if (DefinitionsByKey.TryGetValue(key.Trim(), out var def))
        {
            loggerPatterns = def.LoggerPatterns;
            return true;
        }

        loggerPatterns = Array.Empty<string>();
        return false;
    }

    /// <summary>
    /// Returns the shared list itself rather than a copy, exposed only as IReadOnlyList.
    /// </summary>
    internal static IReadOnlyList<DeviceLogDomainDefinition> GetDefinitions() => Definitions;
}
