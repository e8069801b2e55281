/*
 * Keeps a status for a prescription-related certificate process, read from an XML attribute. The
 * constructor runs Init, which sets Status to None. UpdateStatus maps the attribute text "sign" or
 * "info" after lowercasing it. Failures are logged with NLog and are not rethrown.
 */
using System.Xml.Linq;
using NLog;
using NLog.Config;

namespace QuataVik.OldExtLogic;

internal class PrescriptionProcessInfo : CertProcessInfo
{
    internal PrescriptionProcessInfo()
    {
        Init();
    }

    internal void Init()
    {
        try
        {
            Status = PrescriptionProfileType.None;
        }
        catch (Exception error)
        {
            logger.Error(error);
        }
    }

    /// <summary>
    /// A null attribute returns false without changing Status.
    /// </summary>
    internal bool UpdateStatus(XAttribute? attr)
    {
        try
        {
            if (attr is null)
                return false;

            // Any text other than "sign" or "info" sets Status back to None and returns false,
            // which wipes any earlier value.
            switch (attr.Value.ToLower())
            {
                case "sign":
                    Status = PrescriptionProfileType.Sign;
                    break;
                case "info":
                    Status = PrescriptionProfileType.CertificateInfo;
                    break;
                default:
                    Status = PrescriptionProfileType.None;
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

    internal PrescriptionProfileType Status { set; get; }

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
}
