/*
 * Checks a Velopack update feed and, when asked, downloads and applies an update, picking the feed
 * by release lane. Both public entry points resolve the installed version from a chain of sources
 * and derive its lane through UpdateLane. They may re-point the feed to the current lane's default
 * URL, then build an UpdateManager and query it, retrying once against a legacy lane feed when the
 * primary check throws. CheckAvailabilityAsync only reports the outcome as an
 * UpdateAvailabilityStatus. CheckAndApplyAsync also drives progress and callbacks, honours
 * simulation and skip settings, runs an optional pre-apply gate and then applies. On macOS, the
 * bundle's Resources/sq.version backs a fallback locator, and a transient sq.version is placed
 * beside the executable for the apply step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using Velopack;
using Velopack.Exceptions;
using Velopack.Locators;
using Velopack.Sources;
using QuataVik.Infrastructure.MacOS;
using QuataVik.Infrastructure.Networking;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;
using QuataVik.Services.Logging;
using IAppConfig = QuataVik.Services.Abstractions.IAppConfig;

namespace QuataVik.Services.Update;

/// <summary>
/// Instance state is only the four read-only dependencies set in the constructor; each call
/// rebuilds its locator, feed URL and UpdateManager from scratch.
/// </summary>
public sealed class Updater
{
    /// <summary>
    /// Default feed base for every normalized lane other than preprod and prod;
    /// BuildDefaultFeedUrlForLane appends the lane and, on macOS, an architecture suffix.
    /// </summary>
    private const string NonProdFeedBaseUrl = "https://api.nonprod.example/api/propojka/update";
    /// <summary>
    /// Feed base shared by the preprod and prod lanes in BuildDefaultFeedUrlForLane.
    /// </summary>
    private const string ProdFeedBaseUrl = "https://api.prod.example/api/propojka/update";
    /// <summary>
    /// Base used only by BuildLegacyLaneFallbackFeedUrl when the primary feed check throws.
    /// </summary>
    private const string LegacyProdFeedBaseUrl = "http://203.0.113.10";
    /// <summary>
    /// Static so the static helpers below can log as well as the instance methods.
    /// </summary>
    private static readonly FastLog logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IAppSettings _appSettings;
    private readonly IAppDiagnostics _appDiagnostics;
    private readonly IAppConfig _appConfig;
    /// <summary>
    /// Supplies the selected profile and the effective feed URL; the selected lane is inferred from
    /// this URL when the profile does not normalize to a lane.
    /// </summary>
    private readonly IUpdateFeedSettings _updateFeedSettings;

    public Updater(
        IAppSettings appSettings,
        IAppDiagnostics appDiagnostics,
        IAppConfig appConfig,
        IUpdateFeedSettings updateFeedSettings)
    {
        _appSettings = appSettings;
        _appDiagnostics = appDiagnostics;
        _appConfig = appConfig;
        _updateFeedSettings = updateFeedSettings;
    }

    /// <summary>
    /// Reports whether an update exists without downloading anything. Cancellation is rethrown; any
    /// other failure is logged and turned into a status that carries the exception message and the
    /// diagnostics version, with every flag false.
    /// </summary>
    public async Task<UpdateAvailabilityStatus> CheckAvailabilityAsync(CancellationToken cancellationToken = default)
    {
        // Resolved before the try block so the failure status can still report the lane the user
        // selected.
        var selectedLane = ResolveSelectedLane();

        try
        {
            // logFallback false keeps this read-only probe from logging the macOS locator fallback
            // warning, which CheckAndApplyAsync does log.
            var updateLocator = CreateUpdateLocator(logFallback: false);
            var feedUrl = _updateFeedSettings.GetEffectiveFeedUrl();
            // The first non-null value wins: Velopack's installed version, then diagnostics, then
            // the macOS bundle sq.version, then the assembly version. An empty string from an
            // earlier source still ends the chain, which is why a blank check follows the manager
            // creation.
            var currentVersion = updateLocator.CurrentlyInstalledVersion?.ToString() ??
                                 _appDiagnostics.Collect().VelopackVersion ??
                                 TryGetResourceSqVersionMetadata() ??
                                 System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
            var currentLane = ParseLaneFromVersion(currentVersion);
            // A lane switch can mean moving to a lower version number, so Velopack's downgrade
            // permission is derived from the selected and current lanes.
            var allowDowngrade = ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);

            // Feed URL and downgrade flag are fixed when the manager is built, so every later step
            // that changes either one builds a new manager.
            var manager = CreateUpdateManager(feedUrl, allowDowngrade, updateLocator);

            var managerCurrentVersion = manager.CurrentVersion?.ToString();
            // The manager's own CurrentVersion is used only when every source above gave nothing
            // usable.
            if (string.IsNullOrWhiteSpace(currentVersion) && !string.IsNullOrWhiteSpace(managerCurrentVersion))
            {
                currentVersion = managerCurrentVersion;
                currentLane = ParseLaneFromVersion(currentVersion);
            }

            // A version can be present yet carry no recognisable lane; the manager's version is
            // then tried for the lane, and the manager is rebuilt only when the downgrade decision
            // actually changes.
            if (string.IsNullOrWhiteSpace(currentLane) && !string.IsNullOrWhiteSpace(managerCurrentVersion))
            {
                currentLane = ParseLaneFromVersion(managerCurrentVersion);
                var recalculatedAllowDowngrade = ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);
                if (recalculatedAllowDowngrade != allowDowngrade)
                {
                    allowDowngrade = recalculatedAllowDowngrade;
                    manager = CreateUpdateManager(feedUrl, allowDowngrade, updateLocator);
                }
            }

            // With no environment feed override and lanes that differ, the selection and feed are
            // moved to the current lane's default URL; the downgrade flag is then recomputed for
            // the aligned lanes.
            if (TryAlignSelectedLaneToCurrent(currentLane, ref selectedLane, ref feedUrl))
            {
                allowDowngrade = ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);
                manager = CreateUpdateManager(feedUrl, allowDowngrade, updateLocator);
            }

            // May hand back a different manager bound to the legacy feed; keeping it matters
            // because IsInstalled is read from it below.
            var (activeManager, update) = await CheckForUpdatesWithProdFallbackAsync(
                    manager,
                    selectedLane,
                    feedUrl,
                    allowDowngrade,
                    updateLocator,
                    cancellationToken)
                .ConfigureAwait(false);
            manager = activeManager;

            // No update found: lane compatibility is reported as true because there is no target
            // to conflict with.
            if (update is null)
            {
                return new UpdateAvailabilityStatus(
                    currentVersion,
                    null,
                    false,
                    false,
                    manager.IsInstalled,
                    null,
                    selectedLane,
                    currentLane,
                    null,
                    IsLaneSwitch(selectedLane, currentLane),
                    allowDowngrade,
                    true,
                    BuildPolicyMessage(selectedLane, currentLane, null, allowDowngrade, true));
            }

            // Prefers the full release version and falls back to the base release.
            var targetVersion = update.TargetFullRelease?.Version?.ToString() ?? update.BaseRelease?.Version?.ToString();
            var targetLane = ParseLaneFromVersion(targetVersion);
            var isTargetLaneCompatible = IsTargetLaneCompatible(selectedLane, targetLane);
            // An update counts only when a target version exists, differs case-insensitively from
            // the current one and lies in a lane the selection accepts; the next flag further
            // requires an installed manager.
            var isUpdateAvailable = !string.IsNullOrWhiteSpace(targetVersion) &&
                                    !string.Equals(targetVersion, currentVersion, StringComparison.OrdinalIgnoreCase) &&
                                    isTargetLaneCompatible;

            return new UpdateAvailabilityStatus(
                currentVersion,
                targetVersion,
                isUpdateAvailable,
                isUpdateAvailable && manager.IsInstalled,
                manager.IsInstalled,
                null,
                selectedLane,
                currentLane,
                targetLane,
                IsLaneSwitch(selectedLane, currentLane),
                allowDowngrade,
                isTargetLaneCompatible,
                BuildPolicyMessage(selectedLane, currentLane, targetLane, allowDowngrade, isTargetLaneCompatible));
        }
        catch (OperationCanceledException)
        {
            // Cancellation reaches the caller as an exception instead of becoming a failure
            // status.
            throw;
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "Update availability check failed");

            // Diagnostics are collected again because the locals from the try block may not have
            // been assigned before the failure.
            var diagnostics = _appDiagnostics.Collect();
            return new UpdateAvailabilityStatus(
                diagnostics.VelopackVersion,
                null,
                false,
                false,
                false,
                ex.Message,
                selectedLane,
                ParseLaneFromVersion(diagnostics.VelopackVersion),
                null,
                false,
                false,
                false,
                null);
        }
    }

    /// <summary>
    /// Runs the full update flow. Progress goes from 0 to 100, onUpdateFound receives current and
    /// target versions, and onNoUpdateAsync runs on every no-update exit and on
    /// NotInstalledException. beforeApplyAsync can veto applying after the download; other
    /// exceptions are logged to the logger and console and rethrown.
    /// </summary>
    public async Task CheckAndApplyAsync(
        string[] desktopArgs,
        IProgress<int>? progress = null,
        Action<string, string>? onUpdateFound = null,
        Func<Task>? onNoUpdateAsync = null,
        Func<CancellationToken, Task<bool>>? beforeApplyAsync = null,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // Posted to the Avalonia UI thread instead of reported inline.
            Dispatcher.UIThread.Post(() => progress?.Report(0));

            // Unlike the availability check, this path logs when the macOS sq.version locator
            // fallback is used.
            var updateLocator = CreateUpdateLocator(logFallback: true);
            var feedUrl = _updateFeedSettings.GetEffectiveFeedUrl();

            var selectedLane = ResolveSelectedLane();

            // Version, lane, downgrade and feed-alignment resolution mirror CheckAvailabilityAsync
            // step for step, so both methods agree on the feed and downgrade policy for a given
            // install.
            var currentVersion = updateLocator.CurrentlyInstalledVersion?.ToString() ??
                                 _appDiagnostics.Collect().VelopackVersion ??
                                 TryGetResourceSqVersionMetadata() ??
                                 System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
            var currentLane = ParseLaneFromVersion(currentVersion);
            var allowDowngrade = ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);

            var mgr = CreateUpdateManager(feedUrl, allowDowngrade, updateLocator);
            var managerCurrentVersion = mgr.CurrentVersion?.ToString();

            if (string.IsNullOrWhiteSpace(currentVersion) && !string.IsNullOrWhiteSpace(managerCurrentVersion))
            {
                currentVersion = managerCurrentVersion;
                currentLane = ParseLaneFromVersion(currentVersion);
            }

            if (string.IsNullOrWhiteSpace(currentLane) && !string.IsNullOrWhiteSpace(managerCurrentVersion))
            {
                currentLane = ParseLaneFromVersion(managerCurrentVersion);
                var recalculatedAllowDowngrade = ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);
                if (recalculatedAllowDowngrade != allowDowngrade)
                {
                    allowDowngrade = recalculatedAllowDowngrade;
                    mgr = CreateUpdateManager(feedUrl, allowDowngrade, updateLocator);
                }
            }

            if (TryAlignSelectedLaneToCurrent(currentLane, ref selectedLane, ref feedUrl))
            {
                allowDowngrade = ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);
                mgr = CreateUpdateManager(feedUrl, allowDowngrade, updateLocator);
            }

            logger.Debug("Using update feed profile={Profile} url={FeedUrl}", _updateFeedSettings.GetSelectedProfile(), feedUrl);
            logger.Debug("Update lane context selectedLane={SelectedLane} currentLane={CurrentLane} allowDowngrade={AllowDowngrade}",
                selectedLane ?? string.Empty,
                currentLane ?? string.Empty,
                allowDowngrade);

            logger.Debug(
                "Velopack updater locator details: appId={AppId} channel={Channel} version={Version} packagesDir={PackagesDir} rootAppDir={RootAppDir} updateExe={UpdateExePath}",
                updateLocator.AppId ?? string.Empty,
                updateLocator.Channel ?? string.Empty,
                updateLocator.CurrentlyInstalledVersion?.ToString() ?? string.Empty,
                updateLocator.PackagesDir ?? string.Empty,
                updateLocator.RootAppDir ?? string.Empty,
                updateLocator.UpdateExePath ?? string.Empty);

            logger.Info("Checking for updates... current version: {Version} env: isInstalled {IsInstalled}", currentVersion, mgr.IsInstalled);

            // A non-installed manager does not stop the flow here; if Velopack rejects it later,
            // the NotInstalledException handler treats that as no update.
            if (!mgr.IsInstalled)
            {
                logger.Warn("Velopack locator did not report installed state; continuing with sq.version/resources fallback mode.");
            }

            // A non-blank simulated version short-circuits the flow: the found callback and 100%
            // progress are posted together, and the method returns without contacting the feed or
            // applying, whatever SimulateUpdateApply holds.
            var simulatedTargetVersion = _appConfig.Get<string>("Local:Automation:SimulateUpdateVersion");
            if (!string.IsNullOrWhiteSpace(simulatedTargetVersion))
            {
                logger.Info("Simulated update found: {CurrentVersion} -> {TargetVersion}", currentVersion, simulatedTargetVersion);
                Dispatcher.UIThread.Post(() =>
                {
                    onUpdateFound?.Invoke(currentVersion, simulatedTargetVersion);
                    progress?.Report(100);
                });

                // This flag only chooses which debug message is logged; both branches end at the
                // return below.
                var simulateApply = _appConfig.Get<bool>("Local:Automation:SimulateUpdateApply");
                if (simulateApply)
                {
                    logger.Debug("Simulated update apply requested. Apply/restart is intentionally skipped in automation simulation mode.");
                }
                else
                {
                    logger.Debug("Simulated update apply skipped by automation configuration.");
                }

                return;
            }

            // Checked after simulation, so a simulated version still takes effect when SkipUpdate
            // is set.
            if (_appSettings.GetLocal().SkipUpdate)
            {
                logger.Info("Skipping update check due to Local:SkipUpdate config.");
                Dispatcher.UIThread.Post(() => progress?.Report(100));
                if (onNoUpdateAsync is not null)
                {
                    // Awaited, so the method completes only after the no-update callback does.
                    await onNoUpdateAsync();
                }
                return;
            }

            UpdateInfo? update;
            try
            {
                (mgr, update) = await CheckForUpdatesWithProdFallbackAsync(mgr, selectedLane, feedUrl, allowDowngrade, updateLocator, cancellationToken).ConfigureAwait(false);
                // A null result, from either the primary or the legacy feed, ends the run as no
                // update.
                if (update is null)
                {
                    logger.Info("No update found");
                    Dispatcher.UIThread.Post(() => progress?.Report(100));
                    if (onNoUpdateAsync is not null)
                    {
                        await onNoUpdateAsync();
                    }
                    return;
                }

                // Same target-version choice as in CheckAvailabilityAsync: full release first,
                // then base release.
                var targetVersion = update.TargetFullRelease?.Version?.ToString() ?? update.BaseRelease?.Version?.ToString();
                var targetLane = ParseLaneFromVersion(targetVersion);
                // A target in a lane the selection does not accept is treated as no update, not as
                // an error.
                if (!IsTargetLaneCompatible(selectedLane, targetLane))
                {
                    logger.Warn(
                        "Update candidate rejected due to lane mismatch selectedLane={SelectedLane} targetLane={TargetLane} targetVersion={TargetVersion}",
                        selectedLane ?? string.Empty,
                        targetLane ?? string.Empty,
                        targetVersion ?? string.Empty);

                    Dispatcher.UIThread.Post(() => progress?.Report(100));
                    if (onNoUpdateAsync is not null)
                    {
                        await onNoUpdateAsync();
                    }
                    return;
                }

                // Ends the run as no update when the feed's target equals the installed version,
                // for example current 2.1.0 read from sq.version and target 2.1.0 from the feed;
                // both must be non-blank for the comparison.
                if (!string.IsNullOrWhiteSpace(targetVersion) &&
                    !string.IsNullOrWhiteSpace(currentVersion) &&
                    string.Equals(targetVersion, currentVersion, StringComparison.OrdinalIgnoreCase))
                {
                    logger.Info("No update found (target version equals current version in fallback mode)");
                    Dispatcher.UIThread.Post(() => progress?.Report(100));
                    if (onNoUpdateAsync is not null)
                    {
                        await onNoUpdateAsync();
                    }
                    return;
                }

                logger.Info("Update found: {Version}", update.BaseRelease?.Version);
                // Invoked directly on the calling thread here, whereas the simulated path posts it
                // to the UI thread.
                onUpdateFound?.Invoke(currentVersion, targetVersion);
                // Download percentages go straight to the IProgress without the UI dispatcher.
                await mgr.DownloadUpdatesAsync(update, p => progress?.Report(p));

                // The gate runs only after a complete download; false ends the run at 100%
                // progress without applying, and onNoUpdateAsync is not called.
                var allowApply = await InvokeGateAsync(beforeApplyAsync, cancellationToken).ConfigureAwait(false);
                if (!allowApply)
                {
                    logger.Warn("Update apply deferred by pre-apply safety gate. CurrentVersion={CurrentVersion} TargetVersion={TargetVersion}",
                        currentVersion ?? string.Empty,
                        targetVersion ?? string.Empty);
                    Dispatcher.UIThread.Post(() => progress?.Report(100));
                    return;
                }

                logger.Info("Update downloaded, applying... with args: {Args}", desktopArgs != null ? string.Join(" ", desktopArgs) : "no-args");
                // Non-null only when this call created the file, so the cleanup below removes
                // nothing it did not create.
                var transientMacSqVersionPath = EnsureMacSqVersionForUpdateApply();
                try
                {
                    // In daemon mode a restart hint is stored first and the app is restarted with
                    // the desktop arguments; otherwise the update is applied and the process
                    // exits.
                    if (_appSettings.GetLocal().RunAsDaemon)
                    {
                        DaemonRestartHintStore.MarkDaemonRestartRequested();
                        mgr.ApplyUpdatesAndRestart(update, desktopArgs);
                    }
                    else
                    {
                        mgr.ApplyUpdatesAndExit(update);
                    }
                }
                finally
                {
                    // Runs whenever apply returns or throws, removing the transient sq.version so
                    // an unsuccessful attempt leaves Contents/MacOS as before.
                    CleanupTransientMacSqVersionAfterFailedApply(transientMacSqVersionPath);
                }
            }
            catch (NotInstalledException ex)
            {
                // Velopack's not-installed signal is handled like no update, so callers continue
                // through their no-update path.
                logger.Warn(ex, "Update check skipped because Velopack manager is not in installed mode.");
                Dispatcher.UIThread.Post(() => progress?.Report(100));
                if (onNoUpdateAsync is not null)
                {
                    await onNoUpdateAsync();
                }
                return;
            }
            catch (Exception ex)
            {
                // Logged here and again by the outer handler, which the rethrow passes through.
                logger.Error(ex);
                Console.WriteLine(ex);
                logger.Debug("Update failed: {Message} {Stack}", ex.Message, ex.StackTrace);
                throw;
            }

            // Reached only when the apply call returns instead of ending the process.
            Dispatcher.UIThread.Post(() => progress?.Report(100));
        }
        catch (Exception ex)
        {
            logger.Debug("Update failed: {Message} {Stack}", ex.Message, ex.StackTrace);

            Console.WriteLine(ex);
            logger.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// The selected profile wins when it normalizes to a lane; otherwise the lane is inferred from
    /// the effective feed URL, and the result may be null.
    /// </summary>
    private string? ResolveSelectedLane()
    {
        var normalized = UpdateLane.NormalizeLane(_updateFeedSettings.GetSelectedProfile());
        if (!string.IsNullOrWhiteSpace(normalized))
            return normalized;

        return UpdateLane.InferLaneFromUrl(_updateFeedSettings.GetEffectiveFeedUrl());
    }

    /// <summary>
    /// These wrappers forward to UpdateLane so the lane rules stay in one place.
    /// </summary>
    private static string? ParseLaneFromVersion(string? version) => UpdateLane.ParseLaneFromVersion(version);

    private static bool IsLaneSwitch(string? selectedLane, string? currentLane) => UpdateLane.IsLaneSwitch(selectedLane, currentLane);

    private static bool ShouldAllowDowngradeForLaneSwitch(string? selectedLane, string? currentLane) =>
        UpdateLane.ShouldAllowDowngradeForLaneSwitch(selectedLane, currentLane);

    private static bool IsTargetLaneCompatible(string? selectedLane, string? targetLane) =>
        UpdateLane.IsTargetLaneCompatible(selectedLane, targetLane);

    /// <summary>
    /// Returns true and rewrites both ref arguments only when the current lane is known, no
    /// environment override is set, IsLaneSwitch reports a switch and a default feed URL can be
    /// built; otherwise both are left untouched.
    /// </summary>
    private static bool TryAlignSelectedLaneToCurrent(string? currentLane, ref string? selectedLane, ref string feedUrl)
    {
        if (string.IsNullOrWhiteSpace(currentLane) || HasExplicitFeedOverride() || !IsLaneSwitch(selectedLane, currentLane))
            return false;

        var desiredFeedUrl = BuildDefaultFeedUrlForLane(currentLane);
        if (string.IsNullOrWhiteSpace(desiredFeedUrl))
            return false;

        logger.Warn("Update feed lane mismatch detected. selectedLane={SelectedLane} currentLane={CurrentLane}. Aligning feed to current lane.",
            selectedLane ?? string.Empty,
            currentLane);
        selectedLane = currentLane;
        feedUrl = desiredFeedUrl;
        return true;
    }

    /// <summary>
    /// Only a non-blank environment variable counts as an explicit override; the feed settings are
    /// not consulted here.
    /// </summary>
    private static bool HasExplicitFeedOverride()
    {
        var envOverride = Environment.GetEnvironmentVariable("TORTEREX_UPDATE_FEED_URL");
        return !string.IsNullOrWhiteSpace(envOverride);
    }

    /// <summary>
    /// If NormalizeLane returns "preprod", the result is the prod base followed by
    /// /preprod-osx-arm64/ on an Arm64 Mac and /preprod/ on other systems; a lane that does not
    /// normalize gives an empty string, which the caller treats as no alignment.
    /// </summary>
    private static string BuildDefaultFeedUrlForLane(string lane)
    {
        var normalizedLane = UpdateLane.NormalizeLane(lane);
        if (string.IsNullOrWhiteSpace(normalizedLane))
            return string.Empty;

        var baseUrl = normalizedLane is "preprod" or "prod"
            ? ProdFeedBaseUrl
            : NonProdFeedBaseUrl;

        var archSuffix = ResolveMacArchitectureSuffix();
        return $"{baseUrl}/{normalizedLane}{archSuffix}/";
    }

    /// <summary>
    /// Velopack's check starts without a token; a cancellable token only ends the wait via
    /// WaitAsync with OperationCanceledException, while a token that cannot cancel takes the plain
    /// await.
    /// </summary>
    private static async Task<UpdateInfo?> CheckForUpdatesAsync(UpdateManager manager, CancellationToken? cancellationToken)
    {
        var updateTask = manager.CheckForUpdatesAsync();
        if (cancellationToken is { CanBeCanceled: true } token)
        {
            return await updateTask.WaitAsync(token).ConfigureAwait(false);
        }

        return await updateTask.ConfigureAwait(false);
    }

    /// <summary>
    /// Any exception from the primary check, including one raised by cancellation through
    /// WaitAsync, leads to the legacy retry when a fallback URL can be built; otherwise the
    /// original exception is rethrown unchanged.
    /// </summary>
    private static async Task<(UpdateManager Manager, UpdateInfo? Update)> CheckForUpdatesWithProdFallbackAsync(
        UpdateManager manager,
        string? selectedLane,
        string feedUrl,
        bool allowDowngrade,
        IVelopackLocator locator,
        CancellationToken? cancellationToken)
    {
        try
        {
            var update = await CheckForUpdatesAsync(manager, cancellationToken).ConfigureAwait(false);
            return (manager, update);
        }
        catch (Exception ex)
        {
            if (!TryBuildLegacyLaneFallbackFeedUrl(selectedLane, feedUrl, out var legacyFallbackFeedUrl))
            {
                throw;
            }

            logger.Warn(ex, "Primary update feed failed; retrying with legacy lane feed url={FeedUrl}", legacyFallbackFeedUrl);

            // The fallback manager reuses the same downgrade flag and locator, and its outcome,
            // result or exception, is final with no further retry.
            var fallbackManager = CreateUpdateManager(legacyFallbackFeedUrl, allowDowngrade, locator);
            var fallbackUpdate = await CheckForUpdatesAsync(fallbackManager, cancellationToken).ConfigureAwait(false);
            return (fallbackManager, fallbackUpdate);
        }
    }

    /// <summary>
    /// The fallback applies only when the selected lane normalizes, the current feed is that lane's
    /// primary URL and the built legacy URL parses as an absolute https URI; otherwise the out
    /// value stays empty and false is returned.
    /// </summary>
    private static bool TryBuildLegacyLaneFallbackFeedUrl(string? selectedLane, string feedUrl, out string fallbackFeedUrl)
    {
        fallbackFeedUrl = string.Empty;

        var normalizedLane = UpdateLane.NormalizeLane(selectedLane);
        if (string.IsNullOrWhiteSpace(normalizedLane))
            return false;

        if (!IsPrimaryFeedUrlForLane(feedUrl, normalizedLane))
            return false;

        var candidateFeedUrl = BuildLegacyLaneFallbackFeedUrl(normalizedLane);
        if (!Uri.TryCreate(candidateFeedUrl, UriKind.Absolute, out var candidateUri) ||
            !string.Equals(candidateUri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            return false;

        fallbackFeedUrl = candidateFeedUrl;
        return true;
    }

    /// <summary>
    /// Accepts only the two primary hosts and requires the path to begin with the update path
    /// followed by the lane; being a prefix test, a path ending in prod-osx-x64 matches lane prod.
    /// </summary>
    private static bool IsPrimaryFeedUrlForLane(string feedUrl, string normalizedLane)
    {
        if (!Uri.TryCreate(feedUrl, UriKind.Absolute, out var uri))
            return false;

        var isKnownPrimaryHost = string.Equals(uri.Host, "api.prod.example", StringComparison.OrdinalIgnoreCase) ||
                                 string.Equals(uri.Host, "api.nonprod.example", StringComparison.OrdinalIgnoreCase);
        if (!isKnownPrimaryHost)
            return false;

        return uri.AbsolutePath.StartsWith($"/api/propojka/update/{normalizedLane}", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Same lane and architecture-suffix layout as the default URL, but on the legacy base.
    /// </summary>
    private static string BuildLegacyLaneFallbackFeedUrl(string lane)
    {
        var archSuffix = ResolveMacArchitectureSuffix();
        return $"{LegacyProdFeedBaseUrl}/{lane}{archSuffix}/";
    }

    /// <summary>
    /// Empty on other systems; on macOS, 32- and 64-bit x86 map to -osx-x64, both ARM variants to
    /// -osx-arm64, and any other architecture gets no suffix.
    /// </summary>
    private static string ResolveMacArchitectureSuffix()
    {
        if (!OperatingSystem.IsMacOS())
            return string.Empty;

        return RuntimeInformation.ProcessArchitecture switch
        {
            System.Runtime.InteropServices.Architecture.X86 or System.Runtime.InteropServices.Architecture.X64 => "-osx-x64",
            System.Runtime.InteropServices.Architecture.Arm or System.Runtime.InteropServices.Architecture.Arm64 => "-osx-arm64",
            _ => string.Empty
        };
    }

    /// <summary>
    /// A blocked target lane takes precedence over lane-switch wording; null means no message.
    /// Lanes missing in a switch are printed as "?".
    /// </summary>
    private static string? BuildPolicyMessage(
        string? selectedLane,
        string? currentLane,
        string? targetLane,
        bool allowDowngrade,
        bool isTargetLaneCompatible)
    {
        if (!isTargetLaneCompatible &&
            !string.IsNullOrWhiteSpace(selectedLane) &&
            !string.IsNullOrWhiteSpace(targetLane))
        {
            // Passes the target lane first, then the selected lane.
            return FormatResource("UPDATE_POLICY_TARGET_LANE_BLOCKED", targetLane, selectedLane);
        }

        if (IsLaneSwitch(selectedLane, currentLane))
        {
            var current = currentLane ?? "?";
            var selected = selectedLane ?? "?";

            // A missing target lane, as when no update was found, selects the no-package wording.
            if (string.IsNullOrWhiteSpace(targetLane))
            {
                return FormatResource("UPDATE_POLICY_LANE_SWITCH_NO_PACKAGE", current, selected);
            }

            return allowDowngrade
                ? FormatResource("UPDATE_POLICY_LANE_SWITCH_DOWNGRADE_ALLOWED", current, selected)
                : FormatResource("UPDATE_POLICY_LANE_SWITCH", current, selected);
        }

        return null;
    }

    /// <summary>
    /// A missing resource falls back to the key itself as the format string; string.Format throws
    /// FormatException when a template refers to more arguments than are passed.
    /// </summary>
    private static string FormatResource(string key, params object?[] args)
    {
        var template = Properties.Resources.ResourceManager.GetString(key) ?? key;
        return string.Format(template, args);
    }

    /// <summary>
    /// Binds one feed URL and downgrade policy per manager, with downloads going through
    /// OutboundHttp.FileDownloader.
    /// </summary>
    private static UpdateManager CreateUpdateManager(
        string feedUrl,
        bool allowDowngrade,
        IVelopackLocator locator)
        => new(new SimpleWebSource(feedUrl, OutboundHttp.FileDownloader), new UpdateOptions
        {
            AllowVersionDowngrade = allowDowngrade,
        }, locator);

    /// <summary>
    /// On macOS, when Velopack's default locator reports no installed version, wraps it in
    /// ResourceSqVersionVelopackLocator using the sq.version version, or the diagnostics version
    /// when the file yields none. The default locator is returned unchanged on other systems, when
    /// it already has a version, or when no semantic version parses.
    /// </summary>
    private IVelopackLocator CreateUpdateLocator(bool logFallback)
    {
        var locator = VelopackLocator.CreateDefaultForPlatform();
        if (!OperatingSystem.IsMacOS() || locator.CurrentlyInstalledVersion is not null)
            return locator;

        var currentVersion = _appDiagnostics.Collect().VelopackVersion;
        var sqMetadata = LoadResourceSqVersionMetadata();
        var effectiveVersion = sqMetadata?.Version ?? currentVersion;
        if (!SemanticVersion.TryParse(effectiveVersion, out var semVersion) || semVersion is null)
            return locator;

        if (logFallback)
        {
            logger.Warn(
                "Velopack updater locator fallback enabled from Resources/sq.version: appId={AppId} channel={Channel} version={Version}",
                sqMetadata?.Id ?? string.Empty,
                sqMetadata?.Channel ?? string.Empty,
                semVersion.ToString());
        }

        return new ResourceSqVersionVelopackLocator(locator, semVersion, sqMetadata?.Id, sqMetadata?.Channel);
    }

    /// <summary>
    /// Returns only the version part of the bundle metadata; null off macOS or on any read failure.
    /// </summary>
    internal static string? TryGetResourceSqVersionMetadata()
    {
        var sqMetadata = LoadResourceSqVersionMetadata();
        return sqMetadata?.Version;
    }

    /// <summary>
    /// Walks from the executable in Contents/MacOS up to Contents and reads Resources/sq.version as
    /// XML. It takes the first descendant named metadata and its id, version and channel children,
    /// matched by case-insensitive local name so namespaces are ignored. A blank version makes the
    /// whole result null, and any exception, such as malformed XML, becomes null.
    /// </summary>
    internal static (string? Id, string Version, string? Channel)? LoadResourceSqVersionMetadata()
    {
        if (!OperatingSystem.IsMacOS())
            return null;

        try
        {
            var processPath = Environment.ProcessPath;
            if (string.IsNullOrWhiteSpace(processPath))
                return null;

            var macOsDirectory = Path.GetDirectoryName(processPath);
            if (string.IsNullOrWhiteSpace(macOsDirectory))
                return null;

            var contentsDirectory = Path.GetDirectoryName(macOsDirectory);
            if (string.IsNullOrWhiteSpace(contentsDirectory))
                return null;

            var sqPath = Path.Combine(contentsDirectory, "Resources", "sq.version");
            if (!File.Exists(sqPath))
                return null;

            var doc = System.Xml.Linq.XDocument.Load(sqPath);
            var metadata = doc.Root?.Descendants().FirstOrDefault(x => string.Equals(x.Name.LocalName, "metadata", StringComparison.OrdinalIgnoreCase));
            if (metadata is null)
                return null;

            var version = metadata.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, "version", StringComparison.OrdinalIgnoreCase))?.Value?.Trim();
            if (string.IsNullOrWhiteSpace(version))
                return null;

            var id = metadata.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, "id", StringComparison.OrdinalIgnoreCase))?.Value?.Trim();
            var channel = metadata.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, "channel", StringComparison.OrdinalIgnoreCase))?.Value?.Trim();

            return (id, version, channel);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// With no gate the answer is to apply; exceptions thrown by the gate propagate to the caller.
    /// </summary>
    internal static async Task<bool> InvokeGateAsync(Func<CancellationToken, Task<bool>>? gateAsync, CancellationToken token)
    {
        if (gateAsync is null)
            return true;

        return await gateAsync(token).ConfigureAwait(false);
    }

    /// <summary>
    /// Places sq.version next to the executable before apply, as a relative symlink to
    /// ../Resources/sq.version or, if linking fails, as a copy. Returns the created path, or null
    /// when nothing was created: off macOS, when a file already resolves there, when the source is
    /// missing, or on any failure.
    /// </summary>
    internal static string? EnsureMacSqVersionForUpdateApply()
    {
        if (!OperatingSystem.IsMacOS())
            return null;

        try
        {
            var processPath = Environment.ProcessPath;
            if (string.IsNullOrWhiteSpace(processPath))
                return null;

            var macOsDirectory = Path.GetDirectoryName(processPath);
            if (string.IsNullOrWhiteSpace(macOsDirectory))
                return null;

            var contentsDirectory = Path.GetDirectoryName(macOsDirectory);
            if (string.IsNullOrWhiteSpace(contentsDirectory))
                return null;

            var macOsSqPath = Path.Combine(macOsDirectory, "sq.version");
            // File.Exists follows links, so an existing file, or a link resolving to one, is left
            // alone; returning null keeps the cleanup step from deleting it.
            if (File.Exists(macOsSqPath))
                return null;
            if (PathExistsWithoutFollowingFinalSymlink(macOsSqPath))
            {
                // If it exists here, it can be a valid path but not a regular file (e.g. broken symlink),
                // so we clean it before deciding which form we create now.
                try
                {
                    File.Delete(macOsSqPath);
                }
                catch (Exception deleteEx)
                {
                    logger.Warn(deleteEx, "Cannot replace existing transient Contents/MacOS/sq.version placeholder at {Path}", macOsSqPath);
                    return null;
                }
            }

            var resourceSqPath = Path.Combine(contentsDirectory, "Resources", "sq.version");
            if (!File.Exists(resourceSqPath))
            {
                logger.Warn("Cannot create transient Contents/MacOS/sq.version: source missing at {Path}", resourceSqPath);
                return null;
            }

            // Preferred lightweight form used by UpdateMac for compatibility.
            try
            {
                // The relative target is resolved from Contents/MacOS, so the link stays valid
                // wherever the bundle sits.
                File.CreateSymbolicLink(macOsSqPath, "../Resources/sq.version");
                logger.Debug("Created transient Contents/MacOS/sq.version symlink for UpdateMac apply compatibility: {Path}", macOsSqPath);
                return macOsSqPath;
            }
            catch (Exception symlinkEx)
            {
                logger.Warn(symlinkEx, "Failed to create transient Contents/MacOS/sq.version symlink for update apply; falling back to file copy.");
            }

            // overwrite false makes the copy throw if something appeared at the path meanwhile;
            // the outer handler then returns null.
            File.Copy(resourceSqPath, macOsSqPath, overwrite: false);
            logger.Debug("Created transient Contents/MacOS/sq.version copy for UpdateMac apply compatibility: {Path}", macOsSqPath);
            return macOsSqPath;
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "Failed to create transient Contents/MacOS/sq.version for update apply.");
            return null;
        }
    }

    /// <summary>
    /// Reports existence by whether File.GetAttributes throws a not-found exception; any other
    /// exception propagates, which the caller's outer handler turns into a null result.
    /// </summary>
    internal static bool PathExistsWithoutFollowingFinalSymlink(string path)
    {
        try
        {
            _ = File.GetAttributes(path);
            return true;
        }
        catch (FileNotFoundException)
        {
            return false;
        }
        catch (DirectoryNotFoundException)
        {
            return false;
        }
    }

    /// <summary>
    /// Acts only on macOS with a non-blank path, deletes only when File.Exists reports the path,
    /// and logs delete failures instead of throwing.
    /// </summary>
    internal static void CleanupTransientMacSqVersionAfterFailedApply(string? transientPath)
    {
        if (!OperatingSystem.IsMacOS() || string.IsNullOrWhiteSpace(transientPath))
            return;

        try
        {
            if (File.Exists(transientPath))
            {
                File.Delete(transientPath);
                logger.Debug("Removed transient Contents/MacOS/sq.version after failed apply attempt: {Path}", transientPath);
            }
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "Failed to remove transient Contents/MacOS/sq.version after failed apply.");
        }
    }
}
