/*
 * Fills the update request's message data from a parsed terminal response. Apply always replaces
 * MsgData with a new empty list, so earlier entries never carry over. It adds entries only when
 * the payment type string is exactly "LAST_TRANSACTION", compared ordinally and so
 * case-sensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentMessageDataCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentMessageDataCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal bool Apply(PaymentProcessInfo paymentProcessInfo, PaymentPacketInfo packetInfo, UpdatePaymentTerminalRequest paymentUpdateRequest)
    {
        try
        {
            paymentUpdateRequest.MsgData = new List<KeyValuePair<string, string>>();
            if (!string.Equals(paymentProcessInfo.PaymentTypeStr, "LAST_TRANSACTION", StringComparison.Ordinal))
            {
                return true;
            }

            var dataFields = packetInfo.Data ?? Enumerable.Empty<PaymentMsgData>();
            foreach (var item in dataFields)
            {
                // Only identifiers B, S and F are copied, in packet order, with duplicates kept
                // and values trimmed; a null value throws, and the catch turns that into a false
                // result.
                if (item.Identifier == "B" || item.Identifier == "S" || item.Identifier == "F")
                {
                    paymentUpdateRequest.MsgData.Add(new KeyValuePair<string, string>(item.Identifier, item.Value.Trim()));
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return false;
        }
    }
}
