/*
 * Keeps a status for a certificate-based process, read from an XML attribute. The constructor runs
 * Init, which resets Status to None. UpdateStatus then sets it from the attribute text. Errors are
 * logged through the class's NLog logger and are not rethrown.
 */
using System.Xml.Linq;
using NLog;
using NLog.Config;

namespace QuataVik.OldExtLogic;

internal class EpoukazProcessInfo : CertProcessInfo
{
    internal EpoukazProcessInfo()
    {
        Init();
    }

    internal void Init()
    {
        try
        {
            Status = EpoukazProfileType.None;
        }
        catch (Exception error)
        {
            logger.Error(error);
        }
    }

    /// <summary>
    /// A null attribute returns false and leaves Status as it was.
    /// </summary>
    internal bool UpdateStatus(XAttribute? attr)
    {
        try
        {
            if (attr is null)
                return false;

            // Lowercasing lets "Sign" or "INFO" match too. Any other value, empty included, goes
            // to the default case. That case returns false and also clears a status set earlier.
            switch (attr.Value.ToLower())
            {
                case "sign":
                    Status = EpoukazProfileType.Sign;
                    break;
                case "info":
                    Status = EpoukazProfileType.CertificateInfo;
                    break;
                default:
                    Status = EpoukazProfileType.None;
                    return false;
            }

            return true;
        }
        catch (Exception error)
        {
            logger.Fatal(error);
            return false;
        }
    }

    internal EpoukazProfileType Status { set; get; }

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
}
