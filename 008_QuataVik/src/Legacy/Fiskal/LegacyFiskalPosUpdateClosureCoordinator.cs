/*
 * Closes a POS update after a failure or a success. It fills an UpdatePosRequest from the
 * context's sent data, received data and warning JSON. It sends the request through the retry
 * runner and, if every send fails, writes the request as JSON under the request id. It then closes
 * the socket, writes the log status and exits through the context. Both paths first call
 * context.TryFinalize and stop when it returns false, so one context is not closed twice by these
 * methods.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuataVik.Legacy.Transport;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalPosUpdateClosureCoordinator
{
    private readonly FastLog _logger;
    private readonly LegacyTerminalRequestUpdateRunner _requestUpdateCoordinator;

    internal LegacyFiskalPosUpdateClosureCoordinator(
        FastLog logger,
        LegacyTerminalRequestUpdateRunner requestUpdateCoordinator)
    {
        _logger = logger;
        _requestUpdateCoordinator = requestUpdateCoordinator;
    }

    internal async Task CloseAfterFailAsync(
        PosProcessInfo posProcessInfo,
        string code,
        string message,
        LegacyFiskalPosUpdateClosureContext context)
    {
        // A false result means a close already ran for this context, so nothing is sent and no
        // exit is triggered here.
        if (!context.TryFinalize())
        {
            _logger.Info("pos: skipping duplicate fail close");
            return;
        }

        _logger.Info("pos: closing after fail: code: {0}, message: {1}", code, message);

        var posUpdateReq = new UpdatePosRequest();
        var posUpdateRes = new UpdatePosResponse();
        // A failed build only logs; the request is still sent with whatever fields were assigned
        // before the exception.
        if (!TryBuildPosUpdateRequest(posUpdateReq, "EXT_COMPLETED_ERROR", code, message, context))
        {
            _logger.Fatal("stage=fiskal_update_request code=ASSEMBLY_FAIL");
        }

        // The send result is only logged; socket close, status and exit run whether reporting
        // succeeded or not.
        var success = await ReportToRenrazoAsync(posProcessInfo, posUpdateReq, posUpdateRes, context);
        _logger.Info("pos: closed after fail, status: {0}", success);

        // On failure the socket is closed before the Error status is written, the reverse of the
        // success path.
        context.CloseSocketIfNeeded();
        context.WriteLogItemStatus(LogFlag.Error);
        await context.ExitAfterFailureAsync();
    }

    internal async Task CloseAfterSuccessAsync(
        PosProcessInfo posProcessInfo,
        System.Collections.Generic.Dictionary<string, string> responseMap,
        LegacyFiskalPosUpdateClosureContext context)
    {
        if (!context.TryFinalize())
        {
            _logger.Info("pos: skipping duplicate success close");
            return;
        }

        _logger.Info("pos: closing after success");

        var posUpdateReq = new UpdatePosRequest();
        var posUpdateRes = new UpdatePosResponse();
        // Success sends an empty response code and puts the whole response map, serialized as
        // JSON, into ResponseMessage.
        if (!TryBuildPosUpdateRequest(posUpdateReq, "EXT_COMPLETED_OK", string.Empty, JsonConvert.SerializeObject(responseMap), context))
        {
            _logger.Fatal("stage=fiskal_update_request code=ASSEMBLY_FAIL");
        }

        var success = await ReportToRenrazoAsync(posProcessInfo, posUpdateReq, posUpdateRes, context);
        _logger.Info("pos: closed after success, status: {0}", success);

        // Success status is written before the socket closes, and the received terminal data is
        // logged as a separate item before exit.
        context.WriteLogItemStatus(LogFlag.Success);
        context.CloseSocketIfNeeded();
        context.WriteLogItem(LogFlag.PaymentTerminalRecvData);
        await context.ExitAfterSuccessAsync();
    }

    private async Task<bool> ReportToRenrazoAsync(
        PosProcessInfo posProcessInfo,
        UpdatePosRequest posUpdateReq,
        UpdatePosResponse posUpdateRes,
        LegacyFiskalPosUpdateClosureContext context)
    {
        // The retry count, delay and retry logging are handed to the runner, which decides how
        // they translate into attempts.
        var success = await _requestUpdateCoordinator.TrySendWithRetriesAsync(
            () => context.SendUpdateAsync(posProcessInfo, posUpdateReq, posUpdateRes),
            retryCount: 2,
            retryDelay: TimeSpan.FromMilliseconds(2000),
            onRetry: () => _logger.Info("posUpdateRequest: sleeping after failure"));

        if (!success)
        {
            // The request is kept on disk only when the runner reports failure, using the request
            // id as the name.
            _logger.Info("posUpdateRequest: writing request json to filesystem after failures");
            await context.WriteRequestJsonFileAsync($"{posProcessInfo.IdRequest}", JsonConvert.SerializeObject(posUpdateReq));
        }

        return success;
    }

    /// <summary>
    /// Returns false only when reading the context's sent, received or warning data throws; the
    /// request object may then be partly filled.
    /// </summary>
    private bool TryBuildPosUpdateRequest(
        UpdatePosRequest posUpdateReq,
        string statusCode,
        string responseCode,
        string responseMessage,
        LegacyFiskalPosUpdateClosureContext context)
    {
        try
        {
            // Accepted is true for both outcomes; StatusCode is what tells error from success.
            posUpdateReq.Accepted = true;
            posUpdateReq.ResponseCode = responseCode;
            posUpdateReq.StatusCode = statusCode;
            posUpdateReq.RequestData = context.GetSentData();
            posUpdateReq.ResponseMessage = responseMessage;
            posUpdateReq.ResponseData = context.GetReceivedData();
            posUpdateReq.Warning = context.GetWarningJson();
            return true;
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex, "stage=fiskal_update_request code=ASSEMBLY_FAIL");
            return false;
        }
    }
}
