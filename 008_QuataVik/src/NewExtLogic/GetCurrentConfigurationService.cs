using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using API_Shared.DTO.Propojka;
using QuataVik.Models;
using QuataVik.Services.Logging;

namespace QuataVik.NewExtLogic;

/// <summary>
/// Handles one GetCurrentConfiguration request end to end and returns true only when the success
/// completion call reports true.
/// </summary>
internal sealed class GetCurrentConfigurationService
{
    private const string AbortedFinalOutcome = "Aborted";
    private static readonly FastLog Log = FastLog.Wrap(LogManager.GetCurrentClassLogger());

    private readonly QuataVik.Services.Configuration.CurrentConfigurationSnapshotService _snapshotService;
    private readonly QuataVik.Services.Abstractions.ILegacyDeviceBootstrapService _deviceBootstrapService;
    private readonly QuataVik.Services.Abstractions.IActivePropojkaRequestCoordinator _activePropojkaRequestCoordinator;

    public GetCurrentConfigurationService(
        QuataVik.Services.Configuration.CurrentConfigurationSnapshotService snapshotService,
        QuataVik.Services.Abstractions.ILegacyDeviceBootstrapService deviceBootstrapService,
        QuataVik.Services.Abstractions.IActivePropojkaRequestCoordinator activePropojkaRequestCoordinator)
    {
        _snapshotService = snapshotService;
        _deviceBootstrapService = deviceBootstrapService;
        _activePropojkaRequestCoordinator = activePropojkaRequestCoordinator;
    }

    /// <summary>
    /// Every path that returns after a request context exists passes through the finally block, so
    /// the registered abort handler is always cleared.
    /// </summary>
    public async Task<bool> ProcessAsync(ApiCoreArgs args, CancellationToken token = default)
    {
        QuataVik.Services.Abstractions.CurrentConfigurationRequestContext? requestContext = null;

        try
        {
            Log.Info(
                "GetCurrentConfiguration started. requestId={RequestId} userId={UserId} url={Url}",
                args.Id,
                args.IdUser,
                args.Url);

            // Nothing further runs without a device id; a missing id returns false before any
            // request context exists, so no completion is sent.
            var deviceId = await _deviceBootstrapService.EnsureDeviceIdAsync(token);
            if (!deviceId.HasValue)
            {
                Log.Error("GetCurrentConfiguration failed because DeviceId could not be ensured.");
                return false;
            }

            requestContext = await _deviceBootstrapService
                .PrepareCurrentConfigurationRequestAsync(args.Id, deviceId, token);

            if (requestContext is null)
            {
                Log.Error(
                    "GetCurrentConfiguration failed because request context could not be prepared. requestId={RequestId}",
                    args.Id);
                return false;
            }

            // Registered before settings are loaded and the snapshot is collected, so an abort
            // during those steps can still finish the request as "Aborted" with the abort reason
            // and message.
            _activePropojkaRequestCoordinator.Register(
                new QuataVik.Services.Abstractions.ActivePropojkaRequest(
                    requestContext.RequestId,
                    (abortCommand, ct) => _deviceBootstrapService.CompleteCurrentConfigurationRequestAsync(
                        requestContext,
                        success: false,
                        message: abortCommand.Message,
                        snapshot: null,
                        token: ct,
                        finalOutcome: AbortedFinalOutcome,
                        abortReasonCode: abortCommand.AbortReasonCode,
                        abortMessage: abortCommand.Message)));

            // Settings are stored before Collect so the snapshot reflects the settings just loaded
            // for this device.
            await _deviceBootstrapService.LoadAndStoreSettingsForDeviceAsync(deviceId, token);

            GetCurrentConfigurationSnapshotDto snapshot = _snapshotService.Collect();

            Log.Info(
                "GetCurrentConfiguration snapshot collected. requestId={RequestId} appVersion={AppVersion} profiles={ProfileCount}",
                requestContext.RequestId,
                snapshot.AppVersion,
                snapshot.ExternalDataProfiles.Count);

            var completed = await _deviceBootstrapService.CompleteCurrentConfigurationRequestAsync(
                requestContext,
                success: true,
                message: "Current configuration snapshot collected.",
                snapshot: snapshot,
                token: token);

            if (!completed)
            {
                Log.Warn(
                    "GetCurrentConfiguration completion callback failed. requestId={RequestId}",
                    requestContext.RequestId);
            }

            // A false completion is logged as a warning and returned as-is; it is not retried.
            return completed;
        }
        catch (Exception ex)
        {
            // Logged with args.Id because the failure may come before a request context is
            // prepared.
            Log.Error(ex, "GetCurrentConfiguration failed. requestId={RequestId}", args.Id);

            // Only a prepared request can be completed; failures before that point are only
            // logged.
            if (requestContext is not null)
            {
                // A throw from this call is not caught here, but finally still clears the
                // registration.
                await _deviceBootstrapService.CompleteCurrentConfigurationRequestAsync(
                    requestContext,
                    success: false,
                    message: ex.Message,
                    snapshot: null,
                    token: token);
            }

            return false;
        }
        finally
        {
            // Runs on success, failure and exception alike, so an abort cannot reach a request
            // that has already finished.
            if (requestContext is not null)
            {
                _activePropojkaRequestCoordinator.Clear(requestContext.RequestId);
            }
        }
    }
}
