/*
 * Reads and writes fields of payment-terminal packets at fixed positions. It splits a packet into
 * separator-delimited fields and copies the response code, message and transaction id into a
 * PaymentPacketInfo. It then decides whether the response code counts as accepted.
 * TryParseDataFields fills packetInfo.Data, which TryEvaluateResponse reads afterwards, so the
 * parse has to run first. Most methods return false on short or empty input and leave their out
 * value empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuataVik.Legacy;

namespace QuataVik.Services.Legacy.Protocol;

internal sealed class LegacyPaymentProtocolService
{
    public bool TryGetTerminalId(string? data, out string terminalId)
    {
        terminalId = string.Empty;
        if (string.IsNullOrEmpty(data))
        {
            return false;
        }

        // At least 13 characters are needed to read the 8 characters at offsets 5 to 12. Example:
        // a 13-character string gives its last 8 characters.
        if (data.Length < 13)
        {
            return false;
        }

        terminalId = data.Substring(5, 8);
        return true;
    }

    public bool TrySetPacketTerminalId(byte[] confirmPacket, string terminalId)
    {
        if (confirmPacket.Length < 12)
        {
            return false;
        }

        // With an 8-character id the ASCII bytes fill offsets 4 to 11, which is why 12 bytes is
        // the minimum. Characters outside ASCII are written as '?'.
        Encoding.ASCII.GetBytes(terminalId).CopyTo(confirmPacket, 4);
        return true;
    }

    public bool TryGetPacketChecksum(string packetData, out string checksum)
    {
        checksum = string.Empty;
        if (string.IsNullOrEmpty(packetData))
        {
            return false;
        }

        if (packetData.Length < 37)
        {
            return false;
        }

        // The checksum is the 4 characters at offsets 33 to 36, which requires a length of at
        // least 37.
        checksum = packetData.Substring(33, 4);
        return true;
    }

    public bool TryParseDataFields(string packetData, PaymentPacketInfo packetInfo)
    {
        if (string.IsNullOrEmpty(packetData) || packetData.Length < 3)
        {
            return false;
        }

        // An existing list is reused and cleared, so fields from an earlier parse never remain.
        packetInfo.Data ??= new List<PaymentMsgData>();
        packetInfo.Data.Clear();
        IReadOnlyList<LegacyPaymentPacketField> fields = ParseFields(packetData);
        foreach (LegacyPaymentPacketField field in fields)
        {
            packetInfo.Data.Add(new PaymentMsgData(field.Raw, field.Identifier, field.Value));
            if (field.Identifier == "R")
            {
                packetInfo.HasResponse = true;
                // When several R fields occur, the last one wins, and a value that is not a number
                // gives -1.
                packetInfo.ResponseCode = short.TryParse(field.Value, out short responseCode)
                    ? responseCode
                    : (short)-1;
            }
            else if (field.Identifier == "g")
            {
                packetInfo.ResponseMessage = field.Value;
            }
            else if (field.Identifier == "F")
            {
                packetInfo.TransactionId = field.Value.Trim();
            }
        }

        // False means no field had both an identifier and at least one value character.
        return packetInfo.Data.Count > 0;
    }

    public bool IsPacketAccepted(ModeFlag mode, short responseCode, out bool accepted)
    {
        // Codes 0 to 10 are accepted and others are not. The method always returns true, because
        // any code can be judged.
        accepted = responseCode >= 0 && responseCode <= 10;
        return true;
    }

    internal bool TryEvaluateResponse(PaymentPacketInfo packetInfo, out bool accepted)
    {
        accepted = false;
        PaymentMsgData[]? responseCodeFields = packetInfo.Data?
            .Where(field => field.Identifier == "R")
            .ToArray();
        // Exactly one R field is required. No R field, a duplicate, or missing Data returns false
        // with accepted left false.
        if (responseCodeFields?.Length != 1)
        {
            return false;
        }

        string rawResponseCode = responseCodeFields[0].Value;
        if (rawResponseCode is null
            || rawResponseCode.Length != 3
            || rawResponseCode[0] is < '0' or > '9'
            || rawResponseCode[1] is < '0' or > '9'
            || rawResponseCode[2] is < '0' or > '9')
        {
            return false;
        }

        // The digits are built by hand. Example: "007" gives 7, which is accepted, and "042" gives
        // 42, which is not.
        short responseCode = (short)(((rawResponseCode[0] - '0') * 100)
            + ((rawResponseCode[1] - '0') * 10)
            + (rawResponseCode[2] - '0'));
        return IsPacketAccepted(ModeFlag.Disabled, responseCode, out accepted);
    }

    public bool IsPacketPayload(string packetData)
    {
        if (string.IsNullOrWhiteSpace(packetData)
            || packetData.Length < 5)
        {
            return false;
        }

        // Only the four characters before the last one are checked. Example: "...A5A5X" is not a
        // payload, while any other text in that spot is.
        return packetData.Substring(packetData.Length - 5, 4) != "A5A5";
    }

    private static IReadOnlyList<LegacyPaymentPacketField> ParseFields(string packetData)
    {
        var fields = new List<LegacyPaymentPacketField>();
        // The first and last characters are dropped as framing, and the rest is split on ASCII 28,
        // the file separator. The first chunk is skipped. Example: "H<FS>R005<FS>gOK" gives R
        // "005" and g "OK", and chunks of one character or fewer are dropped.
        string payload = packetData.Substring(1, packetData.Length - 2);
        string[] chunks = payload.Split((char)28);
        foreach (string chunk in chunks.Skip(1))
        {
            if (chunk.Length > 1)
            {
                fields.Add(new LegacyPaymentPacketField(chunk, chunk[0].ToString(), chunk.Substring(1)));
            }
        }

        return fields;
    }
}
