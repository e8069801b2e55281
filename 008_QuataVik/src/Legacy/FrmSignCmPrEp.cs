/*
 * Holds the state of three certificate workflows (signing, prescription and a third kind) and maps
 * a profile attribute read from XML onto each workflow's status enum. Each class's constructor
 * calls its Init, so a new object starts with every property at an empty default and a None
 * status. UpdateStatus then sets Status from the attribute's text. For signing, Image and
 * Description together decide whether and how a visible signature is drawn. Each class logs caught
 * exceptions through its own static logger and returns a neutral value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Linq;
using NLog;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    internal class SignProcessInfo : CertProcessInfo
    {
        /// <summary>
        /// Calling Init here means a new instance never exposes null strings, a null TagList or a
        /// null placement list.
        /// </summary>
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
                TagList = [];
                InfoMsg = false;
                LockReport = false;
                IdMasterAdmin = null;
                IdMasterOwner = null;
                SignaturePlacementBase64 = string.Empty;
                SignaturePlacementString = string.Empty;
                SignaturesPlacement = new List<SignaturePlacement>();
                IdConnection = null;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        /// <summary>
        /// Matching ignores case, so "Sign" or "SIGN" both give SignProfileType.Sign and return
        /// true. A null attribute returns false and leaves Status as it was. An unknown value such
        /// as "verify" resets Status to None and also returns false.
        /// </summary>
        internal bool UpdateStatus(XAttribute attr)
        {
            try
            {
                if (attr == null)
                {
                    return false;
                }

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
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        internal SignProfileType Status { get; set; }
        internal string Image { get; set; }
        internal string Description { get; set; }
        internal string SignedFileName { get; set; }
        internal string[] TagList { get; set; }
        internal bool InfoMsg { get; set; }
        internal bool LockReport { get; set; }
        internal Guid? IdMasterAdmin { get; set; }
        internal Guid? IdMasterOwner { get; set; }
        internal string SignaturePlacementBase64 { get; set; }
        internal string SignaturePlacementString { get; set; }
        internal List<SignaturePlacement> SignaturesPlacement { get; set; }
        internal Guid? IdConnection { get; set; }

        /// <summary>
        /// True exactly when GetSignatureType would not return None, that is when at least one of
        /// Image and Description is non-empty.
        /// </summary>
        internal bool IsSignatureVisible()
        {
            try
            {
                return !string.IsNullOrEmpty(Image) || !string.IsNullOrEmpty(Description);
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        /// <summary>
        /// Tests run in a fixed order: both empty gives None, and both set gives Both. Otherwise
        /// one is set: an empty Image with a Description such as "Signed" gives Text, and an Image
        /// with an empty Description gives Graphic.
        /// </summary>
        internal SignatureVisibilityType GetSignatureType()
        {
            try
            {
                if (string.IsNullOrEmpty(Image) && string.IsNullOrEmpty(Description))
                {
                    return SignatureVisibilityType.None;
                }

                if (!string.IsNullOrEmpty(Image) && !string.IsNullOrEmpty(Description))
                {
                    return SignatureVisibilityType.Both;
                }

                if (string.IsNullOrEmpty(Image))
                {
                    return SignatureVisibilityType.Text;
                }

                return SignatureVisibilityType.Graphic;
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return SignatureVisibilityType.None;
            }
        }

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }

    /// <summary>
    /// Same flow as SignProcessInfo.UpdateStatus but with only two accepted values, so "contract"
    /// here resets Status to None and returns false.
    /// </summary>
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
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        /// <summary>
        /// A null attribute returns false and keeps the current Status. Any value other than "sign"
        /// or "info", in any case, sets None and returns false.
        /// </summary>
        internal bool UpdateStatus(XAttribute attr)
        {
            try
            {
                if (attr == null)
                {
                    return false;
                }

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
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        internal PrescriptionProfileType Status { get; set; }

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }

    /// <summary>
    /// Accepts the same two attribute values as PrescriptionProcessInfo and resets to None on
    /// anything else.
    /// </summary>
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
            catch (Exception exc)
            {
                logger.Error(exc);
            }
        }

        internal bool UpdateStatus(XAttribute attr)
        {
            try
            {
                if (attr == null)
                {
                    return false;
                }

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
            catch (Exception exc)
            {
                logger.Error(exc);
                return false;
            }
        }

        internal EpoukazProfileType Status { get; set; }

        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    }
}
