/*
 * Runs one payment-terminal request. It optionally reveals the window, records the EXT_INIT status
 * through the caller's update delegate, and then starts the payment. A failed update returns its
 * own code, with a fallback message, and the payment is never started.
 */
using System;
using System.Threading.Tasks;

namespace QuataVik.Services.Legacy.Flows;

internal sealed class LegacyPaymentFlowHandler : QuataVik.Services.Abstractions.ILegacyPaymentFlowHandler
{
    public async Task<QuataVik.Services.Runtime.OperationResult> ProcessAsync(
        QuataVik.Legacy.PaymentProcessInfo processInfo,
        bool appLogEnabled,
        Action revealWindow,
        Func<QuataVik.Legacy.PaymentProcessInfo, QuataVik.Legacy.UpdatePaymentTerminalRequest, QuataVik.Legacy.UpdatePaymentTerminalResponse, Task<QuataVik.Services.Runtime.OperationResult>> updatePaymentRequestAsync,
        Func<QuataVik.Legacy.PaymentProcessInfo, Task<bool>> startPaymentAsync)
    {
        if (appLogEnabled)
        {
            revealWindow();
        }

        // Unlike the CSSZ request, no id is set here, so linking the update to processInfo is left
        // to the update delegate.
        QuataVik.Legacy.UpdatePaymentTerminalRequest request = new()
        {
            StatusCode = "EXT_INIT",
        };
        // An empty response goes to the delegate to fill in; this method never reads it
        // afterwards.
        QuataVik.Legacy.UpdatePaymentTerminalResponse response = new();
        QuataVik.Services.Runtime.OperationResult updateResult = await updatePaymentRequestAsync(processInfo, request, response);
        if (!updateResult.Success)
        {
            return QuataVik.Services.Runtime.OperationResult.Fail(updateResult.Code, updateResult.Message ?? "Payment request update failed.");
        }

        // The flow reports success only once the EXT_INIT update and the payment start
        // both succeed.
        if (!await startPaymentAsync(processInfo))
        {
            return QuataVik.Services.Runtime.OperationResult.Fail("PAYMENT_FLOW_FAILED", "Payment start failed.");
        }
        return QuataVik.Services.Runtime.OperationResult.Ok("PAYMENT_FLOW_OK");
    }
}
