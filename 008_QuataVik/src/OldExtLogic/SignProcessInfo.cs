/*
 * Holds the state of a signing process built on CertProcessInfo. This covers a status read from an
 * XML attribute and the visible-signature content, Image and Description. It also covers the
 * output file name, tags, flags, owner IDs and signature placement data in Base64, string and list
 * form. The constructor runs Init, so TagList and SignaturesPlacement start as empty collections
 * rather than null. UpdateStatus recognises "sign", "info" and "contract". IsSignatureVisible and
 * GetSignatureType both decide visibility by whether Image and Description are non-empty.
 */
using System.Xml.Linq;
using NLog;
using NLog.Config;

namespace QuataVik.OldExtLogic;

internal class SignProcessInfo : CertProcessInfo
{
    internal SignProcessInfo()
    {
        Init();
    }

    internal void Init()
    {
        try
        {
            Status = SignProfileType.None;
            Image = string.Empty;
            Description = string.Empty;
            SignedFileName = string.Empty;
            // Assigns fresh empty collections, which replaces any earlier arrays or lists rather
            // than clearing them.
            TagList = [];
            InfoMsg = false;
            LockReport = false;
            IdMasterAdmin = null;
            IdMasterOwner = null;
            SignaturePlacementBase64 = string.Empty;
            SignaturePlacementString = string.Empty;
            SignaturesPlacement = [];
            IdConnection = null;
        }
        catch (Exception error)
        {
            logger.Error(error);
        }
    }

    internal bool UpdateStatus(XAttribute? attr)
    {
        try
        {
            // A null attribute returns false and keeps the current Status.
            if (attr is null)
                return false;

            // Lowercased text is matched against three values. Anything else, empty included,
            // resets Status to None and returns false.
            switch (attr.Value.ToLower())
            {
                case "sign":
                    Status = SignProfileType.Sign;
                    break;
                case "info":
                    Status = SignProfileType.CertificateInfo;
                    break;
                case "contract":
                    Status = SignProfileType.Contract;
                    break;
                default:
                    Status = SignProfileType.None;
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

    internal SignProfileType Status { set; get; }
    internal string Image { set; get; }
    internal string Description { set; get; }
    internal string SignedFileName { set; get; }
    internal string[] TagList { set; get; }
    internal bool InfoMsg { set; get; }
    internal bool LockReport { set; get; }
    internal Guid? IdMasterAdmin { set; get; }
    internal Guid? IdMasterOwner { set; get; }
    internal string SignaturePlacementBase64 { set; get; }
    internal string SignaturePlacementString { set; get; }
    internal List<SignaturePlacement> SignaturesPlacement { set; get; }
    internal Guid? IdConnection { set; get; }

    /// <summary>
    /// True when Image or Description is non-empty, which gives the same answer as
    /// GetSignatureType() != None.
    /// </summary>
    internal bool IsSignatureVisible()
    {
        try
        {
            return !string.IsNullOrEmpty(Image) || !string.IsNullOrEmpty(Description);
        }
        catch (Exception error)
        {
            logger.Fatal(error);
            return false;
        }
    }

    /// <summary>
    /// Both empty gives None, and both set gives Both. Only Description set gives Text, and only
    /// Image set gives Graphic. For example, Image "" with Description "x" reaches the third check
    /// and returns Text.
    /// </summary>
    internal SignatureVisibilityType GetSignatureType()
    {
        try
        {
            if (string.IsNullOrEmpty(Image) && string.IsNullOrEmpty(Description))
                return SignatureVisibilityType.None;
            if (!string.IsNullOrEmpty(Image) && !string.IsNullOrEmpty(Description))
                return SignatureVisibilityType.Both;
            if (string.IsNullOrEmpty(Image))
                return SignatureVisibilityType.Text;
            return SignatureVisibilityType.Graphic;
        }
        catch (Exception error)
        {
            logger.Fatal(error);
            return SignatureVisibilityType.None;
        }
    }

    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
}
