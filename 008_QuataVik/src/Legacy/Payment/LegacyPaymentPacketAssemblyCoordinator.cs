/*
 * Assembles the unframed payment packet as header bytes followed by data bytes. TryAssemble calls
 * the context's BuildData, then BuildPacket with that data and the context's terminal id, and logs
 * each part as hex and as ASCII text. It returns a result struct holding the combined packet and
 * the confirm packet. Start and end framing is not added here.
 */
using System;
using System.Linq;
using System.Text;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketAssemblyCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentPacketAssemblyCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal LegacyPaymentPacketAssemblyResult TryAssemble(
        PaymentProcessInfo paymentProcessInfo,
        LegacyPaymentPacketAssemblyContext context)
    {
        try
        {
            // A null data block becomes an empty array, so the logging and concatenation below
            // need no null checks; empty data gives a header-only packet.
            var dataPacket = context.BuildData(paymentProcessInfo) ?? Array.Empty<byte>();
            // Encoding.ASCII.GetString turns every byte above 0x7F into '?', so the TEXT part of
            // these logs is lossy; the HEX part shows the exact bytes.
            _logger.Info("[DATA] FieldsLen={0} HEX={1} TEXT=\"{2}\"",
                dataPacket.Length,
                context.Hex(dataPacket),
                context.Safe(Encoding.ASCII.GetString(dataPacket)));

            var (headerPacket, confirmPacket) = context.BuildPacket(paymentProcessInfo, dataPacket, context.TerminalId);
            headerPacket ??= Array.Empty<byte>();
            confirmPacket ??= Array.Empty<byte>();

            _logger.Info("[HDR ] Len={0} HEX={1} TEXT=\"{2}\"",
                headerPacket.Length,
                context.Hex(headerPacket),
                context.Safe(Encoding.ASCII.GetString(headerPacket)));

            _logger.Info("[ACK ] Len={0} HEX={1} TEXT=\"{2}\"",
                confirmPacket.Length,
                context.Hex(confirmPacket),
                context.Safe(Encoding.ASCII.GetString(confirmPacket)));

            // An empty header fails the assembly, but the confirm packet that was built is still
            // handed back in the result.
            if (headerPacket.Length == 0)
            {
                _logger.Fatal("[HDR ][ERR] Empty header (likely wrong TerminalType or constants).");
                return LegacyPaymentPacketAssemblyResult.Failure(confirmPacket);
            }

            // For example, a 36-byte header and a 10-byte data block give a 46-byte packet, with
            // the header first.
            var dataPacketsResult = headerPacket.Concat(dataPacket).ToArray();
            _logger.Info("[FRAME] No STX/ETX Len={0} HEX={1}", dataPacketsResult.Length, context.Hex(dataPacketsResult));

            return dataPacketsResult.Length == 0
                ? LegacyPaymentPacketAssemblyResult.Failure(confirmPacket)
                : LegacyPaymentPacketAssemblyResult.CreateSuccess(dataPacketsResult, confirmPacket);
        }
        catch (Exception ex)
        {
            // After an exception the confirm packet is not kept either: the failure carries an
            // empty confirm array.
            _logger.Fatal(ex);
            return LegacyPaymentPacketAssemblyResult.Failure(Array.Empty<byte>());
        }
    }
}

internal sealed class LegacyPaymentPacketAssemblyContext
{
    internal required Func<PaymentProcessInfo, byte[]> BuildData { get; init; }

    internal required Func<PaymentProcessInfo, byte[], string, (byte[] HeaderPacket, byte[] ConfirmPacket)> BuildPacket { get; init; }

    internal required Func<byte[], string> Hex { get; init; }

    internal required Func<string, string> Safe { get; init; }

    internal required string TerminalId { get; init; }
}

/// <summary>
/// Outcome of assembly; a failure always has an empty DataPacket, while ConfirmPacket may hold
/// bytes on either outcome.
/// </summary>
internal readonly struct LegacyPaymentPacketAssemblyResult
{
    internal bool Success { get; }

    internal byte[] DataPacket { get; }

    internal byte[] ConfirmPacket { get; }

    private LegacyPaymentPacketAssemblyResult(bool success, byte[] dataPacket, byte[] confirmPacket)
    {
        Success = success;
        DataPacket = dataPacket;
        ConfirmPacket = confirmPacket;
    }

    internal static LegacyPaymentPacketAssemblyResult CreateSuccess(byte[] dataPacket, byte[] confirmPacket)
    {
        return new LegacyPaymentPacketAssemblyResult(true, dataPacket, confirmPacket);
    }

    internal static LegacyPaymentPacketAssemblyResult Failure(byte[] confirmPacket)
    {
        return new LegacyPaymentPacketAssemblyResult(false, Array.Empty<byte>(), confirmPacket);
    }
}
