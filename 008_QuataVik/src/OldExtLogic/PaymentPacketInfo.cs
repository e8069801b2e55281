/*
 * Defines a payment packet record: its type, its message data entries, the response outcome and a
 * transaction ID. It also defines DataFields, a pair of char lists for required and optional
 * fields. The constructor calls Init, which gives every packet property a non-null default.
 * Calling Init again resets an instance for reuse.
 */
using NLog;
using NLog.Config;

namespace QuataVik.OldExtLogic;

internal class PaymentPacketInfo
{
    internal PaymentPacketInfo()
    {
        Init();
    }

    internal void Init()
    {
        try
        {
            PacketType = PacketType.None;
            Data = [];
            Accepted = false;
            // ResponseCode starts at -1, not 0, and HasResponse starts false. Nothing in this
            // class changes either one later.
            ResponseCode = -1;
            ResponseMessage = string.Empty;
            TransactionId = string.Empty;
            HasResponse = false;
        }
        catch (Exception error)
        {
            logger.Error(error);
        }
    }

    internal PacketType PacketType { set; get; }
    internal List<PaymentMsgData> Data { set; get; }
    internal bool Accepted { set; get; }
    internal short ResponseCode { set; get; }
    internal string ResponseMessage { set; get; }
    internal string TransactionId { set; get; }
    internal bool HasResponse { set; get; }

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
}

/// <summary>
/// The primary-constructor arguments go straight into settable properties without validation, so a
/// null argument is stored as null.
/// </summary>
internal class PaymentMsgData(string data, string identifier, string value)
{
    internal string Data { set; get; } = data;
    internal string Identifier { set; get; } = identifier;
    internal string Value { set; get; } = value;
}

/// <summary>
/// Both lists start empty. The ClearParameters methods of the process info classes empty them in
/// place rather than replacing them.
/// </summary>
internal class DataFields
{
    internal List<char> Required = [];
    internal List<char> Optional = [];
}
