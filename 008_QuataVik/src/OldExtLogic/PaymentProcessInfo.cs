/*
 * Carries the state of one payment process. This covers the auth token, request and connection
 * IDs, and payment and terminal type, each as a raw string and as an enum. It also holds the
 * target address and port, amount, invoice number, a parameter list, and request and response
 * DataFields. No constructor calls Init, so the string properties stay null until Init runs. Init
 * resets each scalar property and then calls ClearParameters to empty the lists. Parameters form
 * an ordered list of key/value pairs, so a key may appear more than once.
 */
using NLog;
using NLog.Config;

namespace QuataVik.OldExtLogic;

internal class PaymentProcessInfo
{
    internal void Init()
    {
        try
        {
            AuthToken = string.Empty;
            AuthTokenType = string.Empty;
            IdRequest = null;
            IdConnection = null;
            PaymentTypeStr = string.Empty;
            PaymentType = PaymentType.None;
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
    /// Writes each pair as key"value" followed by a space, then trims the last space. For example,
    /// [("a","1"),("b","2")] gives a"1" b"2". An empty list gives an empty string.
    /// </summary>
    internal string GetParametersList()
    {
        try
        {
            return Param.Aggregate(string.Empty, (current, pair) => current + pair.Key + "\"" + pair.Value + "\" ")
                .Trim();
        }
        catch (Exception error)
        {
            logger.Fatal(error);
            return string.Empty;
        }
    }

    /// <summary>
    /// A missing key makes FirstOrDefault return a default KeyValuePair whose Value is null, so the
    /// result is null rather than empty. Only a null or empty key returns string.Empty. When a key
    /// is repeated, the first one added wins.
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
    /// Appends without looking for an existing key, so repeated keys pile up in order.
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
    /// Clears the existing lists instead of replacing them, so any other reference to these
    /// DataFields or to Param sees them emptied as well.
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
    internal Guid? IdConnection { set; get; }
    internal string PaymentTypeStr { set; get; }
    internal PaymentType PaymentType { set; get; }
    internal string ProfileName { set; get; }
    internal string IpAddress { set; get; }
    internal int? Port { set; get; }
    internal decimal Amount { set; get; }
    internal string InvoiceNum { set; get; }
    internal string TerminalTypeStr { set; get; }
    internal TerminalType TerminalType { set; get; }
    /// <summary>
    /// Initialised inline, so they already exist before Init or ClearParameters is called.
    /// </summary>
    internal DataFields DataFieldsRequest { set; get; } = new();
    internal DataFields DataFieldsResponse { set; get; } = new();

    /// <summary>
    /// A list rather than a dictionary: insertion order is kept and duplicate keys are allowed.
    /// </summary>
    internal List<KeyValuePair<string, string>> Param { set; get; } = new();

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
}
