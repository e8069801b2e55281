/*
 * Runs the daemon's startup sequence and reports whether device settings were loaded. It loads the
 * ApiCore session from the registry, then the S3 session, which it tries to repair from the daemon
 * slot when that session is missing. It then ensures a device id, gets or creates the device's
 * client certificate and loads settings with that id, the certificate and the S3 slot. Progress is
 * recorded as Health keys in the app config. The result is true when settings load, and also on an
 * early return when the ApiCore session is missing and a repair is only marked as pending.
 */
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Startup;

namespace QuataVik.Legacy
{
    internal sealed class DaemonInitializer : IDaemonInitializer
    {
        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());

        private readonly ILegacyDeviceBootstrapService _deviceBootstrapService;
        private readonly IApiCoreHelper _apiCoreHelper;
        private readonly IAppConfig _appConfig;
        private readonly IAppSettings _appSettings;
        private readonly ISessionStateService _sessionStateService;
        private readonly IS3SessionRepairService _s3SessionRepairService;
        private readonly IDeviceCertificateService _deviceCertificateService;

        public DaemonInitializer(
            ILegacyDeviceBootstrapService deviceBootstrapService,
            IApiCoreHelper apiCoreHelper,
            IAppConfig appConfig,
            IAppSettings appSettings,
            ISessionStateService sessionStateService,
            IS3SessionRepairService s3SessionRepairService,
            IDeviceCertificateService deviceCertificateService)
        {
            _deviceBootstrapService = deviceBootstrapService;
            _apiCoreHelper = apiCoreHelper;
            _appConfig = appConfig;
            _appSettings = appSettings;
            _sessionStateService = sessionStateService;
            _s3SessionRepairService = s3SessionRepairService;
            _deviceCertificateService = deviceCertificateService;
        }

        public async Task<bool> RunAsync(CancellationToken token)
        {
            logger.Info("Running Daemon Initializer.");

            // Stays false unless the settings load succeeds; the only other true result is the
            // early return for a missing ApiCore session.
            bool success = false;

            //
            // 1) ApiCore slot
            //
            try
            {
                if (_sessionStateService.TryLoadFromRegistry())
                {
                    logger.Info("Daemon: ApiCore credentials+url initialized from registry.");
                    // Putting the user id into NLog's global diagnostics context lets later log
                    // entries in the process carry it.
                    NLog.GlobalDiagnosticsContext.Set("UserId", _sessionStateService.UserId.ToString());
                    _appConfig.Set("Health:Registry", "Ok");
                    _appConfig.Set("ApiCore:Url", _sessionStateService.ApiCoreUrl);

                    // A bearer token within one minute of expiry only logs a warning, and startup
                    // carries on with it.
                    if (_sessionStateService.IsBearerExpired(TimeSpan.FromMinutes(1)))
                    {
                        logger.Warn("Daemon: loaded bearer token is expired or near expiry.");
                    }
                }
                else
                {
                    logger.Warn("Daemon: Missing or invalid registry values (ApiCoreUrl/idUser/BearerToken); ApiCore not initialized.");
                    // The reason string travels with the pending repair mark, and the return below
                    // skips the S3, device and settings steps.
                    _s3SessionRepairService.MarkRepairPending("daemon_slot_missing_at_startup");
                    _appConfig.Set("Health:Registry", "Fail");

                    // Keep the daemon alive when only the ApiCore session is missing;
                    // a repair is marked as pending.
                    return true;
                }

                //
                // 2) S3 slot (needed for fetching device settings files from S3)
                //
                if (_sessionStateService.TryLoadFromRegistry(SessionSlot.S3))
                {
                    logger.Info("Daemon: S3 credentials+url initialized from registry.");
                    _appConfig.Set("Health:Registry:S3", "Ok");
                }
                else
                {
                    logger.Warn("Daemon: Missing or invalid S3 registry values (S3_idUser/S3_BearerToken). S3 settings fetch may fail closed.");
                    _appConfig.Set("Health:Registry:S3", "Fail");

                    // The repair counts only if it succeeds and the S3 slot then reloads from the
                    // registry. Otherwise Health:Registry:S3 stays Fail and startup continues
                    // without an S3 session.
                    if (await _s3SessionRepairService.EnsureS3SessionAsync(SessionSlot.Daemon, token) &&
                        _sessionStateService.TryLoadFromRegistry(SessionSlot.S3))
                    {
                        logger.Info("Daemon: S3 credentials repaired from daemon auth.");
                        _appConfig.Set("Health:Registry:S3", "Ok");
                    }
                }

                //
                // 3) Ensure device id + settings
                //
                var ensuredDeviceId = await _deviceBootstrapService.EnsureDeviceIdAsync(token);
                // Without a device id, the certificate and settings steps are skipped and the
                // method returns false.
                if (ensuredDeviceId.HasValue)
                {
                    _appSettings.SetDeviceId(ensuredDeviceId.Value);
                }

                // This inner catch keeps certificate and settings failures apart from registry
                // failures: they log only a warning and mark Health:DeviceSettings as Fail.
                try
                {
                    if (ensuredDeviceId.HasValue)
                    {
                        var cert = await _deviceCertificateService.GetOrCreateClientCertificate(ensuredDeviceId.Value);
                        var publicCertPem = _deviceCertificateService.ExportPublicCertificatePem(cert);
                        _appSettings.SetPublicCert(publicCertPem);
                        logger.Info("Daemon: Client certificate ready.");
                        // A blank PEM is still stored, but it shows as Empty in the health key.
                        _appConfig.Set("Health:PublicCert", string.IsNullOrWhiteSpace(publicCertPem) ? "Empty" : "Ok");

                        // The settings request uses the S3 slot session that was loaded or
                        // repaired in step 2.
                        var settingsLoaded = await _apiCoreHelper.LoadAndStoreSettingsAsync(
                            ensuredDeviceId.Value,
                            publicCertPem,
                            cert,
                            SessionSlot.S3,
                            token);
                        logger.Info("Daemon: Settings loaded and stored. ok={Ok}", settingsLoaded);
                        success = settingsLoaded;
                        _appConfig.Set("Health:DeviceSettings", settingsLoaded ? "Ok" : "Fail");
                    }
                }
                catch (Exception ex)
                {
                    logger.Warn(ex, "Daemon: Failed to load/store settings.");
                    success = false;
                    _appConfig.Set("Health:DeviceSettings", "Fail");
                }
            }
            catch (Exception ex)
            {
                // This catch handles failures from the registry loads, the S3 repair and the
                // device id step; it updates no health key.
                logger.Error(ex, "Daemon: Failed initializing from registry.");
                success = false;
            }

            // Logged on every path except the early return for a missing ApiCore session.
            _deviceBootstrapService.LogAppConfigSnapshot();
            return success;
        }
    }
}
