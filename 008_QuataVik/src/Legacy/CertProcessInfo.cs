/*
 * Holds the settings of one local certificate used for signing and, in the derived class, which
 * signing profile a request asks for. The base constructor sets every string to empty text and the
 * Id to Guid.Empty, so callers can test for emptiness without null checks. The derived class runs
 * Init from its constructor, so Status starts at None. It then reads Status from an XML attribute
 * through UpdateStatus.
 */
using System;
using System.Xml.Linq;
using NLog;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy
{
    /// <summary>
    /// Informace o místním certifikátu pro podpisový kanál (SIGN_STORE / SIGN_FILE).
    /// </summary>
    internal class CertProcessInfo
    {
        internal CertProcessInfo()
        {
            Id = Guid.Empty;
            Type = string.Empty;
            ProfileName = string.Empty;
            PathFile = string.Empty;
            Location = string.Empty;
            ThumbPrint = string.Empty;
            AuthToken = string.Empty;
            AuthTokenType = string.Empty;
        }


        internal Guid Id { get; set; }

        internal string Type { get; set; }

        internal string ProfileName { get; set; }

        internal string PathFile { get; set; }

        internal string Location { get; set; }

        internal string ThumbPrint { get; set; }

        internal string AuthToken { get; set; }

        internal string AuthTokenType { get; set; }
    }

    internal class CSSZePodaniProcessInfo : CertProcessInfo
    {
        private static readonly FastLog logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());

        internal CSSZePodaniProfileType Status { get; set; }


        internal CSSZePodaniProcessInfo()
        {
            Init();
        }


        internal void Init()
        {
            try
            {
                Status = CSSZePodaniProfileType.None;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// Lowercases the attribute value and matches it against Define.SignProfileSign ("sign")
        /// and Define.SignProfileInfo ("info"). For example, profile="Sign" sets Status to Sign and
        /// returns true, while profile="contract" resets Status to None and returns false. A null
        /// attribute returns false and leaves Status as it was.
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

                    case Define.SignProfileSign:

                        Status = CSSZePodaniProfileType.Sign;
                        break;

                    case Define.SignProfileInfo:

                        Status = CSSZePodaniProfileType.CertificateInfo;
                        break;

                    default:

                        Status = CSSZePodaniProfileType.None;
                        return false;

                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
    }
}
