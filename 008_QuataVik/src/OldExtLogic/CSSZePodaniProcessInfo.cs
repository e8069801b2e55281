/*
 * Adds a profile status to the inherited certificate fields. UpdateStatus sets that status from an
 * XML attribute value, ignoring case. The constructor calls Init, which starts the status at None.
 */
using System;
using System.Xml.Linq;

namespace QuataVik.OldExtLogic
{
    class CSSZePodaniProcessInfo : CertProcessInfo
    {
        internal CSSZePodaniProfileType Status { get; set; }

        internal CSSZePodaniProcessInfo()
        {
            Init();
        }

        internal void Init()
        {
            try
            {
                this.Status = CSSZePodaniProfileType.None;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Nastavenie stavu procesu
        /// </summary>
        /// <param name="attr">xml atribut</param>
        /// <returns></returns>
        internal bool UpdateStatus(XAttribute attr)
        {
            try
            {
                // A missing attribute returns false and leaves the current Status unchanged.
                if (attr == null)
                {
                    return false;
                }

                // Matching ignores case, so "Info" or "INFO" both set CertificateInfo.
                switch (attr.Value.ToLower())
                {
                    case "sign":
                        this.Status = CSSZePodaniProfileType.Sign;
                        break;

                    case "info":
                        this.Status = CSSZePodaniProfileType.CertificateInfo;
                        break;

                    // Any other value, including an empty one, resets Status to None and reports
                    // false.
                    default:
                        this.Status = CSSZePodaniProfileType.None;
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false instead of being thrown.
                logger.Fatal(ex);
                return false;
            }
        }

        #region Variables
        /// <summary>
        /// Zabezpecenie loggovania do suboru NLog
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion Variables
    }
}
