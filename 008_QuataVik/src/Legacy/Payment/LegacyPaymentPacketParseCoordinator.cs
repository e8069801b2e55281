/*
 * Parses a received text packet into a PaymentPacketInfo, with rules that depend on the terminal
 * type. Each parser checks the 0x02/0x03 frame and the header, then reads a four-character value
 * through the checksum delegate and stops early on the two control values. Otherwise it extracts
 * data fields, checks the response and passes the result to the classification delegate. Unknown
 * terminal types and any exception give an empty PaymentPacketInfo.
 */
using System;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Payment;

internal sealed class LegacyPaymentPacketParseCoordinator
{
    private readonly FastLog _logger;

    internal LegacyPaymentPacketParseCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal PaymentPacketInfo Parse(
        string packetData,
        PaymentProcessInfo paymentProcessInfo,
        LegacyPaymentPacketParseContext context)
    {
        try
        {
            return paymentProcessInfo.TerminalType switch
            {
                TerminalType.IngenicoAt => ParseIngenico(packetData, paymentProcessInfo, context),
                TerminalType.Pax => ParsePax(packetData, paymentProcessInfo, context),
                _ => new PaymentPacketInfo()
            };
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return new PaymentPacketInfo();
        }
    }

    private PaymentPacketInfo ParseIngenico(
        string packetData,
        PaymentProcessInfo paymentProcessInfo,
        LegacyPaymentPacketParseContext context)
    {
        try
        {
            var packetInfo = new PaymentPacketInfo();

            // Only the empty string fails this test; a null string throws and ends in the catch.
            if (packetData.Length < 1)
            {
                return packetInfo;
            }

            if (packetData[0] != '\u0002' ||
                packetData[packetData.Length - 1] != '\u0003')
            {
                return packetInfo;
            }

            // After the start byte the header must read "B0" and then "01". A two-character input
            // passes the frame check but is too short for these substrings, so it also ends in the
            // catch.
            if (packetData.Substring(1, "B0".Length) != "B0" ||
                packetData.Substring(3, 2) != "01")
            {
                return packetInfo;
            }

            // In this parser, only a failed checksum read marks the packet Error; a frame or
            // header mismatch returns it with its default type.
            if (!context.TryGetPacketChecksum(packetData, out var dataHex))
            {
                packetInfo.PacketType = PacketType.Error;
                return packetInfo;
            }

            // "0000" marks an activity packet and "A5A5" a confirmation; both return before any
            // data field is read.
            if (dataHex == "0000")
            {
                packetInfo.PacketType = PacketType.Activity;
                return packetInfo;
            }

            if (dataHex == "A5A5")
            {
                packetInfo.PacketType = PacketType.Confirm;
                return packetInfo;
            }

            // When field extraction or the response check fails, the packet is returned as filled
            // so far, without classification.
            if (!context.TryGetDataFields(packetData, packetInfo))
            {
                return packetInfo;
            }

            if (!context.TryCheckResponse(packetInfo))
            {
                return packetInfo;
            }

            return context.ClassifyPacket(paymentProcessInfo, packetInfo);
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return new PaymentPacketInfo();
        }
    }

    private PaymentPacketInfo ParsePax(
        string packetData,
        PaymentProcessInfo paymentProcessInfo,
        LegacyPaymentPacketParseContext context)
    {
        // Created before the try so that the finally block can log its type on every exit,
        // including early returns.
        var packetInfo = new PaymentPacketInfo();

        try
        {
            if (packetData.Length < 1)
            {
                return packetInfo;
            }

            if (packetData[0] != '\u0002' ||
                packetData[packetData.Length - 1] != '\u0003')
            {
                return packetInfo;
            }

            var headerLength = "B0".Length;
            var terminalHeader = packetData.Substring(1, headerLength);
            if ((terminalHeader != "B0" && terminalHeader != "B1" && terminalHeader != "B2") ||
                packetData.Substring(3, 2) != "01")
            {
                return packetInfo;
            }

            if (!context.TryGetPacketChecksum(packetData, out var dataHex))
            {
                packetInfo.PacketType = PacketType.Error;
                return packetInfo;
            }

            // The activity and confirmation values count only with a "B0" header; with "B1" or
            // "B2" the same values go on to data extraction.
            if (terminalHeader == "B0")
            {
                if (dataHex == "0000")
                {
                    packetInfo.PacketType = PacketType.Activity;
                    return packetInfo;
                }

                if (dataHex == "A5A5")
                {
                    packetInfo.PacketType = PacketType.Confirm;
                    return packetInfo;
                }
            }

            if (!context.TryGetDataFields(packetData, packetInfo))
            {
                return packetInfo;
            }

            // The response check runs only when the extracted fields carry a response, whereas the
            // Ingenico parser always runs it.
            if (packetInfo.HasResponse && !context.TryCheckResponse(packetInfo))
            {
                return packetInfo;
            }

            return context.ClassifyPacket(paymentProcessInfo, packetInfo);
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return new PaymentPacketInfo();
        }
        finally
        {
            _logger.Info("PACKET TYPE: " + packetInfo.PacketType);
        }
    }
}

internal sealed class LegacyPaymentPacketParseContext
{
    internal required TryGetPacketChecksumDelegate TryGetPacketChecksum { get; init; }

    internal required Func<string, PaymentPacketInfo, bool> TryGetDataFields { get; init; }

    internal required Func<PaymentPacketInfo, bool> TryCheckResponse { get; init; }

    internal required Func<PaymentProcessInfo, PaymentPacketInfo, PaymentPacketInfo> ClassifyPacket { get; init; }
}
