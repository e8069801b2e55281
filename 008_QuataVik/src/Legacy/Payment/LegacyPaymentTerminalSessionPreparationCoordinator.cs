/*
 * Prepares a terminal session by creating new update request and response objects and resolving
 * the remote endpoint through the context's resolver, returning success or failure.
 */
namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentTerminalSessionPreparationCoordinator
{
    private readonly Services.Logging.FastLog _logger;

    internal LegacyPaymentTerminalSessionPreparationCoordinator(Services.Logging.FastLog logger)
    {
        _logger = logger;
    }

    internal LegacyPaymentTerminalSessionPreparationResult TryPrepare(
        PaymentProcessInfo paymentProcessInfo,
        LegacyPaymentTerminalSessionPreparationContext context)
    {
        var paymentUpdateReq = new UpdatePaymentTerminalRequest();
        var paymentUpdateRes = new UpdatePaymentTerminalResponse();

        // Success is logged before resolution is tried, so a failed resolution records both
        // Success and then Error.
        context.WriteLogItemStatus(LogFlag.Success);

        if (!context.TryResolveRemoteEndpoint(paymentProcessInfo, out var remoteEp, out var resolvedPort))
        {
            context.WriteLogItemStatus(LogFlag.Error);
            _logger.Error("[NET][ERR] Invalid IP address or port.");
            return LegacyPaymentTerminalSessionPreparationResult.Failure(paymentUpdateReq, paymentUpdateRes);
        }

        return LegacyPaymentTerminalSessionPreparationResult.CreateSuccess(paymentUpdateReq, paymentUpdateRes, remoteEp, resolvedPort);
    }
}
