/*
 * Declares a payment flow entry. It takes process info, a log flag, a window-reveal callback, a
 * callback that sends a terminal request and response and yields an OperationResult, and a
 * callback that starts the payment.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPaymentFlowHandler
{
    Task<OperationResult> ProcessAsync(
        QuataVik.Legacy.PaymentProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<
            QuataVik.Legacy.PaymentProcessInfo,
            QuataVik.Legacy.UpdatePaymentTerminalRequest,
            QuataVik.Legacy.UpdatePaymentTerminalResponse,
            Task<OperationResult>> updatePaymentRequestAsync,
        Func<QuataVik.Legacy.PaymentProcessInfo, Task<bool>> startPaymentAsync);
}
