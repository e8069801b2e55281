/*
 * Wraps a packet between start byte 0x02 and end byte 0x03 and replaces the caller's array through
 * the ref parameter, so 36 bytes become 38. On an exception it logs, returns false and leaves the
 * reference as it was.
 */
using System;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketFrameCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentPacketFrameCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal bool TryAddFrame(ref byte[] packetData)
    {
        try
        {
            var extendedPacketData = new byte[packetData.Length + 2];
            extendedPacketData[0] = 0x02;
            extendedPacketData[extendedPacketData.Length - 1] = 0x03;

            packetData.CopyTo(extendedPacketData, 1);
            packetData = extendedPacketData;
            return true;
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return false;
        }
    }
}
