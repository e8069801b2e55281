/*
 * Loads the request data for a POS job and resolves the device endpoint. If either step fails, it
 * calls ExitAsync and returns a failure result. The request and update objects are created up
 * front and placed in every result, so callers get the same instances whether or not preparation
 * succeeded. The log item is marked Success after loading, then Error if the endpoint cannot be
 * resolved.
 */
using System.Net;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalPosSessionPreparationCoordinator
{
    private readonly FastLog _logger;

    internal LegacyFiskalPosSessionPreparationCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal async Task<LegacyFiskalPosSessionPreparationResult>
        TryPrepareAsync(PosProcessInfo posProcessInfo, LegacyFiskalPosSessionPreparationContext context)
    {
        var requestDataResponse = new GetRequestDataResponse();
        var updateRequest = new UpdatePosRequest();
        var updateResponse = new UpdatePosResponse();

        if (!await context.LoadRequestDataAsync(posProcessInfo, requestDataResponse))
        {
            context.WriteLogItemStatus(LogFlag.Error);
            await context.ExitAsync();
            return LegacyFiskalPosSessionPreparationResult.Failure(requestDataResponse, updateRequest, updateResponse);
        }

        context.WriteLogItemStatus(LogFlag.Success);

        // poolingInterval is carried with the endpoint into the success result.
        if (!context.TryResolveRemoteEndpoint(
                posProcessInfo,
                out IPEndPoint remoteIpEndPoint,
                out int poolingInterval))
        {
            context.WriteLogItemStatus(LogFlag.Error);
            _logger.Error("posConnect: invalid IP or port");
            await context.ExitAsync();
            return LegacyFiskalPosSessionPreparationResult.Failure(requestDataResponse, updateRequest, updateResponse);
        }

        return LegacyFiskalPosSessionPreparationResult.CreateSuccess(
            requestDataResponse,
            updateRequest,
            updateResponse,
            remoteIpEndPoint,
            poolingInterval);
    }
}
