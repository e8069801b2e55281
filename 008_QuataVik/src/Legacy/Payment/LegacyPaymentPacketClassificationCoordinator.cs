/*
 * Decides whether a parsed terminal response is complete by comparing the identifiers it carries
 * with the set expected for the payment type. Sale, reversal, refund and info requests compare
 * against the process's required response fields, and the other listed types against a fixed
 * constant set. A missing identifier marks the packet Partial or Activity respectively; otherwise
 * it is Completed.
 */
using System;
using System.Linq;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketClassificationCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentPacketClassificationCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal PaymentPacketInfo Classify(PaymentProcessInfo paymentProcessInfo, PaymentPacketInfo packetInfo)
    {
        try
        {
            var receivedIdentifiers = (packetInfo.Data ?? Enumerable.Empty<PaymentMsgData>())
                .Select(m => m.Identifier)
                .ToArray();

            // A payment type outside both groups leaves PacketType as parsing set it.
            switch (paymentProcessInfo.PaymentType)
            {
                case PaymentType.Sale:
                case PaymentType.Reversal:
                case PaymentType.Refund:
                case PaymentType.Info:
                    // This is a set difference on strings, so extra received identifiers do not
                    // matter: required B and S with only B received gives Partial.
                    packetInfo.PacketType = paymentProcessInfo.DataFieldsResponse.Required
                        .Select(x => x.ToString())
                        .Except(receivedIdentifiers)
                        .Any()
                        ? PacketType.Partial
                        : PacketType.Completed;
                    break;

                case PaymentType.Subtotal:
                case PaymentType.Total:
                case PaymentType.HostHandshake:
                case PaymentType.TerminalReboot:
                case PaymentType.LastTransaction:
                case PaymentType.PosHandshake:
                case PaymentType.Handshake:
                    packetInfo.PacketType = LegacyPaymentProtocolConstants.ResponseFieldsTotal
                        .Except(receivedIdentifiers)
                        .Any()
                        ? PacketType.Activity
                        : PacketType.Completed;
                    break;
            }

            return packetInfo;
        }
        catch (Exception ex)
        {
            // On failure a new PaymentPacketInfo is returned, and the fields already parsed are
            // dropped.
            _logger.Fatal(ex);
            return new PaymentPacketInfo();
        }
    }
}
