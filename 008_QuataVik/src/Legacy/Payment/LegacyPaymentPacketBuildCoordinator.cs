/*
 * Produces the raw bytes of an outgoing payment request. BuildData turns the payment type, amount,
 * invoice number and extra parameters into text fields and packs each one behind a field start
 * marker. BuildPacket then builds, per terminal type, a fixed-layout ASCII header that describes
 * that data, plus the matching confirm packet. Both methods log any exception and return empty
 * arrays, so callers detect failure by length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;
using QuataVik.Services.Payment;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketBuildCoordinator
{
    /// <summary>
    /// Checksum function supplied by the caller; only the Ingenico header uses it, applied to the
    /// data block.
    /// </summary>
    private readonly Func<byte[], ushort> _calculateCrc16Ccitt;
    private readonly FastLog _logger;

    internal LegacyPaymentPacketBuildCoordinator(
        Func<byte[], ushort> calculateCrc16Ccitt,
        FastLog logger)
    {
        _calculateCrc16Ccitt = calculateCrc16Ccitt;
        _logger = logger;
    }

    internal byte[] BuildData(PaymentProcessInfo paymentProcessInfo)
    {
        try
        {
            var dataFields = new List<string>();
            var totalDataLength = 0;

            // Each case writes its type field first. Amounts are in hundredths, so 12.50 becomes
            // "B1250", and decimal.ToInt32 truncates, so 12.345 gives 1234.5 and then "B1234". An
            // amount above Int32.MaxValue hundredths throws and ends in the empty-array result.
            switch (paymentProcessInfo.PaymentType)
            {
                case PaymentType.Sale:
                    dataFields.Add("T00");
                    dataFields.Add("B" + decimal.ToInt32(paymentProcessInfo.Amount * 100));
                    if (!string.IsNullOrEmpty(paymentProcessInfo.InvoiceNum))
                    {
                        dataFields.Add("S" + paymentProcessInfo.InvoiceNum);
                    }

                    // Extra parameters are appended as the key directly followed by the value, in
                    // enumeration order, with no separator.
                    foreach (var param in paymentProcessInfo.Param)
                    {
                        dataFields.Add(param.Key + param.Value);
                    }
                    break;
                case PaymentType.Reversal:
                    dataFields.Add("T10");
                    dataFields.Add("B" + decimal.ToInt32(paymentProcessInfo.Amount * 100));
                    foreach (var param in paymentProcessInfo.Param)
                    {
                        dataFields.Add(param.Key + param.Value);
                    }
                    break;
                case PaymentType.Refund:
                    dataFields.Add("F04");
                    break;
                case PaymentType.Total:
                    dataFields.Add("T60");
                    break;
                case PaymentType.Subtotal:
                    dataFields.Add("T65");
                    break;
                case PaymentType.HostHandshake:
                    dataFields.Add("T13");
                    break;
                case PaymentType.TerminalReboot:
                    dataFields.Add("T90");
                    break;
                // Last-transaction requests use a different type code for each terminal, and only
                // the Pax variant carries the invoice number.
                case PaymentType.LastTransaction:
                    if (paymentProcessInfo.TerminalType == TerminalType.Pax)
                    {
                        dataFields.Add("T82");
                        if (!string.IsNullOrEmpty(paymentProcessInfo.InvoiceNum))
                        {
                            dataFields.Add("S" + paymentProcessInfo.InvoiceNum);
                        }
                    }
                    else
                    {
                        dataFields.Add("T17");
                    }
                    break;
                case PaymentType.PosHandshake:
                    dataFields.Add("T91");
                    break;
                case PaymentType.Info:
                    dataFields.Add("T95");
                    dataFields.Add("B" + decimal.ToInt32(paymentProcessInfo.Amount * 100));
                    foreach (var param in paymentProcessInfo.Param)
                    {
                        dataFields.Add(param.Key + param.Value);
                    }
                    break;
                case PaymentType.Handshake:
                    dataFields.Add("T80");
                    break;
            }

            _logger.Info("[DATA] Fields:");
            foreach (var field in dataFields)
            {
                _logger.Info($"[DATA] 1C {field}");
            }

            // The buffer holds each field's ASCII text plus one marker byte per field: "T00" and
            // "B1250" need 3 + 5 + 2 = 10 bytes. A payment type without a case leaves the list
            // empty, and the buffer then has zero length.
            var packet = new byte[string.Join("", dataFields).Length + dataFields.Count];
            foreach (var field in dataFields)
            {
                var fieldData = Encoding.ASCII.GetBytes(field);
                Buffer.BlockCopy(LegacyPaymentProtocolConstants.FieldStartChar, 0, packet, totalDataLength, LegacyPaymentProtocolConstants.FieldStartChar.Length);
                // The text goes right after its marker, and totalDataLength then moves past both,
                // so markers and texts alternate with no gaps.
                Buffer.BlockCopy(fieldData, 0, packet, totalDataLength + 1, field.Length);
                totalDataLength = totalDataLength + field.Length + LegacyPaymentProtocolConstants.FieldStartChar.Length;
            }

            return packet;
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex, "stage=payment_packet_build code=PACKET_BUILD_FAIL");
            return Array.Empty<byte>();
        }
    }

    internal (byte[] HeaderPacket, byte[] ConfirmPacket) BuildPacket(
        PaymentProcessInfo paymentProcessInfo,
        byte[] data,
        string terminalId)
    {
        try
        {
            // The local time stamp is twelve digits (year, month, day, hour, minute, second), and
            // both packets of one call share it.
            var packetDateTime = DateTime.Now.ToString("yyMMddHHmmss");

            switch (paymentProcessInfo.TerminalType)
            {
                case TerminalType.IngenicoAt:
                    var crcInteger = _calculateCrc16Ccitt(data);
                    var crcHex = crcInteger.ToString("X4");
                    // Header layout: the two leading pairs, the terminal id left-aligned in eight
                    // characters, the time stamp, "0000", the data length as four hex digits, and
                    // the data CRC as four hex digits. For example, 26 data bytes give "001A", and
                    // id "1234" is padded with four spaces. An id longer than eight characters is
                    // not cut, so the header gets longer.
                    var headerPacket = string.Format("{0}{1}{2,-8}{3}0000{4}{5}",
                        "B0", "01", terminalId, packetDateTime, data.Length.ToString("X").PadLeft(4, '0'), crcHex);
                    // The confirm packet keeps the same leading fields but has eight zeros and the
                    // fixed "A5A5" where the length and checksum would go.
                    var confirmPacket = string.Format("{0}{1}{2,-8}{3}00000000{4}",
                        "B0", "01", terminalId, packetDateTime, "A5A5");
                    return (Encoding.ASCII.GetBytes(headerPacket), Encoding.ASCII.GetBytes(confirmPacket));
                // Pax differs from Ingenico in its leading "B1" and in a fixed "A5A5" in place of
                // a computed CRC; its confirm packet is the same.
                case TerminalType.Pax:
                    var dataHex = data.Length.ToString("X").PadLeft(4, '0');
                    var headerPacketPax = string.Format("{0}{1}{2,-8}{3}0000{4}{5}",
                        "B1", "01", terminalId, packetDateTime, dataHex, "A5A5");
                    var confirmPacketPax = string.Format("{0}{1}{2,-8}{3}00000000{4}",
                        "B0", "01", terminalId, packetDateTime, "A5A5");
                    return (Encoding.ASCII.GetBytes(headerPacketPax), Encoding.ASCII.GetBytes(confirmPacketPax));

                // Any other terminal type yields two empty arrays, and callers then see an empty
                // header.
                default:
                    _logger.Error("BuildPacket: unsupported TerminalType");
                    return (Array.Empty<byte>(), Array.Empty<byte>());
            }
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return (Array.Empty<byte>(), Array.Empty<byte>());
        }
    }
}
