using System;

namespace QuataVik.Services.Constants;

/// <summary>
/// Constants used by classes providing communication with
/// card terminals using TCP/IP adapters.
/// </summary>
internal static class LegacyPaymentProtocolConstants
{
    /// <summary>
    /// Byte constants.
    /// </summary>
    internal const byte SendPacketStx = 0x02;

    /// <summary>
    /// Byte constants.
    /// </summary>
    internal const byte SendPacketEtx = 0x03;

    /// <summary>
    /// Data part length (4 bytes).
    /// </summary>
    internal const int DataPartLen = 4;

    /// <summary>
    /// Protocol Version (01).
    /// </summary>
    internal const string ProtocolVersion = "01";

    /// <summary>
    /// Type for Ingenico Ingcpi terminal (B0).
    /// </summary>
    internal const string ProtocolTypeIngenicoAt = "B0";

    /// <summary>
    /// Type for PAX S300 terminal (B0).
    /// </summary>
    internal const string ProtocolTypePax0 = "B0";

    /// <summary>
    /// Type for PAX S300 terminal (B1).
    /// </summary>
    internal const string ProtocolTypePax1 = "B1";

    /// <summary>
    /// Type for PAX S300 terminal (B2).
    /// </summary>
    internal const string ProtocolTypePax2 = "B2";

    /// <summary>
    /// Activity message CRC (0000).
    /// </summary>
    internal const string ActivityMessageCrc = "0000";

    /// <summary>
    /// Ingenico confirm message CRC (A5A5).
    /// </summary>
    internal const string IngenicoConfirmMessageCrc = "A5A5";

    /// <summary>
    /// Pax activity message CRC (0000).
    /// </summary>
    internal const string PaxActivityMessageCrc = "0000";

    /// <summary>
    /// Pax confirm message CRC (A5A5).
    /// </summary>
    internal const string PaxConfirmMessageCrc = "A5A5";

    /// <summary>
    /// Start index of paket Terminal ID value.
    /// </summary>
    internal const int PacketTerminalIdStart = 5;

    /// <summary>
    /// Length of paket Terminal ID value.
    /// </summary>
    internal const int PacketTerminalIdLength = 8;

    /// <summary>
    /// Header - start index of Protocol Type.
    /// </summary>
    internal const int HeaderProtocolTypeStartIndex = 1;

    /// <summary>
    /// Header - start index of Protocol version.
    /// </summary>
    internal const int HeaderProtocolVersionStartIndex = 3;

    /// <summary>
    /// PAX EXTENDED HEADER - start index of Flags.
    /// </summary>
    internal const int PaxHeaderFlagsStartIndex = 25;

    /// <summary>
    /// PAX EXTENDED HEADER - length of Flags.
    /// </summary>
    internal const int PaxHeaderFlagsLength = 4;

    /// <summary>
    /// PAX EXTENDED HEADER - Flags mask for ackmowladgment.
    /// </summary>
    internal const ushort PaxHeaderAckRequestedMask = 32768;

    /// <summary>
    /// Header length.
    /// </summary>
    internal const int MessageHeaderLength = 36;

    /// <summary>
    /// CRC length.
    /// </summary>
    internal const int CrcChecksumLength = 4;

    /// <summary>
    /// Message field - index od Field identifier.
    /// </summary>
    internal const int MessageFieldIdentifierIndex = 0;

    /// <summary>
    /// Message field - index of a Field value.
    /// </summary>
    internal const int MessageFieldValueIndex = 1;

    /// <summary>
    /// Reader response - message R key name.
    /// </summary>
    internal const string TransactionFieldType = "T";

    /// <summary>
    /// Reader response - message paidamount key name.
    /// </summary>
    internal const string TransactionFieldPaidAmount = "B";

    /// <summary>
    /// Reader response - message invoiceno key name.
    /// </summary>
    internal const string TransactionFieldInvoiceNumber = "S";

    /// <summary>
    /// Reader response - message transid key name.
    /// </summary>
    internal const string TransactionFieldTransactionId = "F";

    /// <summary>
    /// Reader response - message R key name.
    /// </summary>
    internal const string TransactionFieldResponseCode = "R";

    /// <summary>
    /// Reader response - message g key name.
    /// </summary>
    internal const string TransactionFieldResponseMessage = "g";

    /// <summary>
    /// Transaction type "SALE".
    /// </summary>
    internal const string TransactionTypeSale = "00";

    /// <summary>
    /// Transaction type "REVERSAL".
    /// </summary>
    internal const string TransactionTypeReversal = "10";

    /// <summary>
    /// Transaction type "REFUND".
    /// </summary>
    internal const string TransactionTypeRefund = "04";

    /// <summary>
    /// Transaction type "PMT SUBTOTAL".
    /// </summary>
    internal const string TransactionTypeSubtotal = "65";

    /// <summary>
    /// Transaction type "PMT TOTAL".
    /// </summary>
    internal const string TransactionTypeTotal = "60";

    /// <summary>
    /// Transaction type "HOST HANDSHAKE".
    /// </summary>
    internal const string TransactionTypeHostHandshake = "13";

    /// <summary>
    /// Transaction type "TERMINAL REBOOT".
    /// </summary>
    internal const string TransactionTypeTerminalReboot = "90";

    /// <summary>
    /// Transaction type "LAST TRANSACTION" (ČSOB).
    /// </summary>
    internal const string TransactionTypeLastTransactionCsob = "82";

    /// <summary>
    /// Transaction type "LAST TRANSACTION" (GE Payment).
    /// </summary>
    internal const string TransactionTypeLastTransactionGpe = "17";

    /// <summary>
    /// Transaction type "POS HANDSHAKE".
    /// </summary>
    internal const string TransactionTypePosHandshake = "91";

    /// <summary>
    /// Transaction type "INFO".
    /// </summary>
    internal const string TransactionTypeInfo = "95";

    /// <summary>
    /// Transaction type "A6 HANDSHAKE".
    /// </summary>
    internal const string TransactionTypeHandshake = "80";

    /// <summary>
    /// Transaction response code - Min value.
    /// </summary>
    internal const int TransactionResponseCodeAcceptMin = 0;

    /// <summary>
    /// Transaction response code - Max value.
    /// </summary>
    internal const int TransactionResponseCodeAcceptMax = 10;

    /// <summary>
    /// Trnasaction field identifieres to be read by base action.
    /// </summary>
    internal static readonly string[] ResponseFieldsTotal =
    {
        TransactionFieldResponseCode,
        TransactionFieldType,
    } ;

    /// <summary>
    /// Message Field start character.
    /// </summary>
    internal static readonly byte[] FieldStartChar = { 28 };
} // LegacyPaymentProtocolConstants
