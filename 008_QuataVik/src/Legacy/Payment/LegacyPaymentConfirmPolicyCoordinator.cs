/*
 * Decides whether a received packet should be answered with a confirm, based on the terminal type.
 * IngenicoAt terminals confirm by packet type alone. Pax terminals first have their raw packet
 * header turned into a decision made of protocol, packet type and flags hex. A confirm is sent
 * only for B0 Activity or Confirm packets whose flags carry the ack-requested bit. Any exception
 * raised along the way is logged and treated as no confirm.
 */
using System;
using System.Globalization;
using QuataVik.Services.Constants;
using QuataVik.Services.Logging;

#nullable enable
namespace QuataVik.Legacy.Payment;

/// <summary>
/// Carries what the Pax rule needs: the protocol read from the header, the packet type and the
/// unparsed flags text.
/// </summary>
internal readonly record struct LegacyPaymentPaxConfirmationDecision(
    LegacyPaymentPaxProtocol Protocol,
    PacketType PacketType,
    string FlagsHex);

/// <summary>
/// Owns legacy payment terminal-specific confirm decisions.
/// </summary>
internal sealed class LegacyPaymentConfirmPolicyCoordinator
{
    /// <summary>
    /// These codes match the two characters after the first character of a Pax raw packet; the
    /// length of ProtocolB0 also sets how many characters are read.
    /// </summary>
    private const string ProtocolB0 = "B0";
    private const string ProtocolB1 = "B1";
    private const string ProtocolB2 = "B2";

    private readonly FastLog _logger;

    internal LegacyPaymentConfirmPolicyCoordinator(FastLog logger)
    {
        _logger = logger;
    }

    internal bool ShouldSendConfirm(
        PaymentProcessInfo paymentProcessInfo,
        PaymentPacketInfo packetInfo,
        string rawPacket)
    {
        try
        {
            // Terminal types other than these two fall through to false.
            switch (paymentProcessInfo.TerminalType)
            {
                case TerminalType.IngenicoAt:
                    return packetInfo.PacketType == PacketType.Activity ||
                           packetInfo.PacketType == PacketType.Confirm ||
                           packetInfo.PacketType == PacketType.Completed ||
                           packetInfo.PacketType == PacketType.Error;

                case TerminalType.Pax:
                    // The decision is checked only if the header could be read. A short or empty
                    // packet returns false before any flag test.
                    return TryCreatePaxConfirmationDecision(packetInfo.PacketType, rawPacket, out var decision) &&
                           ShouldSendPaxConfirm(decision);
            }

            return false;
        }
        catch (Exception e)
        {
            _logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Also callable directly with a decision built elsewhere. The B1, B2 and Unknown protocols,
    /// and packet types other than Activity and Confirm, never get a confirm.
    /// </summary>
    internal bool ShouldSendPaxConfirm(LegacyPaymentPaxConfirmationDecision decision)
    {
        if (decision.Protocol != LegacyPaymentPaxProtocol.B0 ||
            (decision.PacketType != PacketType.Activity && decision.PacketType != PacketType.Confirm) ||
            !TryParsePaxFlags(decision.FlagsHex, out ushort flags))
        {
            return false;
        }

        // The mask is tested bitwise, so any other bits set in the flags do not affect the result.
        return (flags & LegacyPaymentProtocolConstants.PaxHeaderAckRequestedMask) != 0;
    }

    private static bool TryCreatePaxConfirmationDecision(
        PacketType packetType,
        string rawPacket,
        out LegacyPaymentPaxConfirmationDecision decision)
    {
        decision = default;

        // The packet must be at least 29 characters long before the protocol and flags substrings
        // are read.
        const int header = 29;
        if (string.IsNullOrEmpty(rawPacket) || rawPacket.Length < header)
        {
            return false;
        }

        // For example, a packet starting "xB1" selects B1; any unlisted pair maps to Unknown, and
        // the decision is still returned.
        LegacyPaymentPaxProtocol protocol = rawPacket.Substring(1, ProtocolB0.Length) switch
        {
            ProtocolB0 => LegacyPaymentPaxProtocol.B0,
            ProtocolB1 => LegacyPaymentPaxProtocol.B1,
            ProtocolB2 => LegacyPaymentPaxProtocol.B2,
            _ => LegacyPaymentPaxProtocol.Unknown,
        };

        string flagsHex = rawPacket.Substring(LegacyPaymentProtocolConstants.PaxHeaderFlagsStartIndex, LegacyPaymentProtocolConstants.PaxHeaderFlagsLength);
        decision = new LegacyPaymentPaxConfirmationDecision(protocol, packetType, flagsHex);
        return true;
    }

    private static bool TryParsePaxFlags(string flagsHex, out ushort flags)
    {
        flags = 0;
        // Wrong-length flags text is rejected before parsing.
        if (flagsHex.Length != LegacyPaymentProtocolConstants.PaxHeaderFlagsLength)
        {
            return false;
        }

        // Each character must be an ASCII hex digit, in upper or lower case, or parsing is
        // refused.
        foreach (char c in flagsHex)
        {
            if ((c < '0' || c > '9') &&
                (c < 'A' || c > 'F') &&
                (c < 'a' || c > 'f'))
            {
                return false;
            }
        }

        return ushort.TryParse(
            flagsHex,
            NumberStyles.AllowHexSpecifier,
            CultureInfo.InvariantCulture,
            out flags);
    }
}
