/*
 * Prepares a background run of the app at startup. It reads the API base URL, user id, and access
 * and refresh tokens from the registry and sets up the API client. It then makes sure a device id
 * exists, obtains a client certificate for it, and uses the certificate to download and store
 * device settings. Each stage runs only when the earlier one produced what it needs: without valid
 * registry values the process exits, and without a device id or client instance the settings stage
 * is skipped. Apart from the exit path, the result is true only when the settings load reports
 * success, and the final configuration is logged either way.
 */
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Models;
using Newtonsoft.Json;
using NLog;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Helpers;

namespace QuataVik.OldExtLogic;

public static class DaemonInitializer
{
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    // Performs initialization from the registry and loads the device settings
    public static async Task<bool> RunAsync()
    {
        logger.Info("Running Daemon Initializer.");
        // Set only after a device id has been loaded or created and published; the settings stage
        // checks it so it never runs without an id.
        Guid? ensuredDeviceId = null;
        bool success = false;
        try
        {
            // Load from registry without runtime appsettings overrides
            string baseUrl = RegistryHelper.Get("Software\\Torterex\\Propojka", "ApiCoreUrl");
            string userIdStr = RegistryHelper.Get("Software\\Torterex\\Propojka", "idUser");
            string jwt = RegistryHelper.Get("Software\\Torterex\\Propojka", "BearerToken");
            string refreshJwt = RegistryHelper.Get("Software\\Torterex\\Propojka", "RefreshToken");
            // All three conditions must hold: a parseable user GUID, a non-blank URL and a
            // non-blank bearer token. The refresh token may be missing and is passed on exactly as
            // read.
            if (Guid.TryParse(userIdStr, out var userGuid) && !string.IsNullOrWhiteSpace(baseUrl) && !string.IsNullOrWhiteSpace(jwt))
            {
                ApiCoreHelper.Initialize(userGuid, jwt, refreshJwt, baseUrl);
                logger.Info("Daemon: ApiCore credentials+url initialized from registry.");
                GlobalDiagnosticsContext.Set("UserId", userIdStr);
            }
            else
            {
                logger.Warn("Daemon: Missing or invalid registry values (ApiCoreUrl/idUser/BearerToken); ApiCore not initialized.");
                logger.Warn("Failed to load registry values. Fallbacking to exiting the application...");
                // Each shutdown step is wrapped on its own, so a failure in flushing or in the
                // delay cannot stop the later exit call. The flush is capped at 1.5 s, and the
                // extra 1 s delay gives log output time before the process ends.
                try { LogManager.Flush(TimeSpan.FromMilliseconds(1500)); } catch { }
                try { await Task.Delay(1000); } catch { }
                try { Environment.Exit(0); } catch { }
                return true;
            }
            try
            {
                // A missing or unparseable DeviceId is replaced by a new GUID that is written
                // back, so later runs reuse it.
                if (!Guid.TryParse(RegistryHelper.Get("Software\\Torterex\\Propojka", "DeviceId"), out Guid devId))
                {
                    devId = Guid.NewGuid();
                    RegistryHelper.Set("Software\\Torterex\\Propojka", "DeviceId", devId.ToString());
                    logger.Info("Daemon: Created new DeviceId in registry.");

                    // user likely set deviceId manually
                    await ClientCertificateManager.DeleteClientCertificate();
                }
                else
                {
                    logger.Info("Daemon: Loaded DeviceId from registry.");
                }

                // Expose DeviceId for logging and configuration
                GlobalDiagnosticsContext.Set("DeviceId", devId.ToString());
                // The same id is stored under two configuration keys, Device:Id and
                // Local:DeviceId.
                AppConfig.Set("Device:Id", devId.ToString());
                AppConfig.Set("Local:DeviceId", devId.ToString());
                ensuredDeviceId = devId;
            }
            catch (Exception ex)
            {
                // A failure here leaves ensuredDeviceId null, which skips the settings stage but
                // not the final logging.
                logger.Warn(ex, "Daemon: Failed to load/create DeviceId.");
            }
            // Using ApiCore (if initialized) to fetch settings
            try
            {
                // Skipped without an error when there is no API client instance or no device id,
                // which leaves success false.
                if (ApiCoreHelper.Instance != null && ensuredDeviceId.HasValue)
                {
                    // The certificate is obtained for the device id. Its public part is exported
                    // as PEM, saved to configuration, and sent together with the certificate
                    // itself in the settings request.
                    var cert = await ClientCertificateManager.GetOrCreateClientCertificate(ensuredDeviceId.Value);
                    var pubPem = ClientCertificateManager.ExportPublicCertificatePem(cert);
                    AppConfig.Set("Device:publicCert", pubPem);
                    logger.Info("Daemon: Client certificate ready.");

                    var ok = await ApiCoreHelper.Instance.LoadAndStoreSettingsAsync(ensuredDeviceId.Value, pubPem, cert, CancellationToken.None, true);
                    logger.Info("Daemon: Settings loaded and stored. ok={Ok}", ok);
                    success = ok;
                }
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Daemon: Failed to load/store settings.");
                success = false;
            }
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Daemon: Failed initializing from registry.");
            success = false;
        }

        // Runs after both successful and failed stages, so the log shows the configuration as it
        // ended up.
        try
        {
            var a_settings = AppConfig.SerializeToJsonDictionary();
            string jsonString = JsonConvert.SerializeObject(a_settings);
            logger.Info("AppConfig contents: " + jsonString);
        }
        catch (Exception ex)
        {
            logger.Info(ex, "Failed to serialize AppConfig contents for logging.");
        }
        return success;
    }

    /// <summary>
    /// Overload that ignores args and runs the same initialization.
    /// </summary>
    public static Task<bool> RunAsync(string[] args) => RunAsync();
}
