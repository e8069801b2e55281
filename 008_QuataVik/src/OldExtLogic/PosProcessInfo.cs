/*
 * Carries the state of one POS process. This covers the auth token, request and connection IDs, an
 * invoice ID, and process and terminal type, each as a raw string and as an enum. It also holds
 * the target address and port, amount, invoice number, a parameter list, and request and response
 * DataFields. No constructor calls Init, so the string properties stay null until Init runs. Init
 * resets each scalar property and then ClearParameters empties the lists in place. Parameters form
 * an ordered key/value list in which a key may repeat.
 */
using NLog;
using NLog.Config;

namespace QuataVik.OldExtLogic;

internal class PosProcessInfo
{
    internal void Init()
    {
        try
        {
            // IdInvoice is nullable, but Init sets it to Guid.Empty, while IdRequest is set to
            // null.
            IdInvoice = Guid.Empty;
            AuthToken = string.Empty;
            AuthTokenType = string.Empty;
            IdRequest = null;
            // IdConnection is a string in this class, so its reset value null is a null string,
            // not a null Guid.
            IdConnection = null;
            ProcessTypeStr = string.Empty;
            ProcessType = PosProcessType.None;
            ProfileName = string.Empty;
            IpAddress = string.Empty;
            Port = null;
            Amount = 0.0M;
            InvoiceNum = string.Empty;
            TerminalTypeStr = string.Empty;
            TerminalType = TerminalType.Unknown;
            ClearParameters();
        }
        catch (Exception error)
        {
            logger.Error(error);
        }
    }

    /// <summary>
    /// Output has the form key"value", with pairs separated by spaces and the trailing space
    /// trimmed. For example, [("x","5")] gives x"5". A failure returns an empty string without
    /// being logged.
    /// </summary>
    internal string GetParametersList()
    {
        try
        {
            return Param.Aggregate(string.Empty, (current, pair) => current + pair.Key + "\"" + pair.Value + "\" ")
                .Trim();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A missing key yields null, taken from the default KeyValuePair. Only a null or empty key
    /// gives string.Empty.
    /// </summary>
    internal string GetParameter(string pAttr)
    {
        try
        {
            return string.IsNullOrEmpty(pAttr)
                ? string.Empty
                : Param.FirstOrDefault(x => x.Key == pAttr).Value;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Appends without a duplicate check, and GetParameter returns the earliest entry for a key.
    /// </summary>
    internal bool AddParameter(string pAttr, string pValue)
    {
        try
        {
            Param.Add(new KeyValuePair<string, string>(pAttr, pValue));
            return true;
        }
        catch (Exception error)
        {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// Empties the lists in place, so any shared reference to them is cleared too.
    /// </summary>
    internal void ClearParameters()
    {
        try
        {
            DataFieldsRequest.Required.Clear();
            DataFieldsRequest.Optional.Clear();
            DataFieldsResponse.Required.Clear();
            DataFieldsResponse.Optional.Clear();
            Param.Clear();
        }
        catch (Exception error)
        {
            logger.Error(error);
        }
    }

    internal string AuthToken { set; get; }
    internal string AuthTokenType { set; get; }
    internal Guid? IdRequest { set; get; }
    internal string IdConnection { set; get; }
    internal string ProcessTypeStr { set; get; }
    internal PosProcessType ProcessType { set; get; }
    internal string ProfileName { set; get; }
    internal Guid? IdInvoice { set; get; }
    internal string IpAddress { set; get; }
    internal int? Port { set; get; }
    internal decimal Amount { set; get; }
    internal string InvoiceNum { set; get; }
    internal string TerminalTypeStr { set; get; }
    internal TerminalType TerminalType { set; get; }
    /// <summary>
    /// Created inline, so they are never null unless someone assigns null to them.
    /// </summary>
    internal DataFields DataFieldsRequest { set; get; } = new();
    internal DataFields DataFieldsResponse { set; get; } = new();

    internal List<KeyValuePair<string, string>> Param { set; get; } = new();

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
}
