using System;

namespace QuataVik.OldExtLogic
{
    /// <summary>
    /// Certificate settings for one profile. Every string starts empty and Id starts as Guid.Empty,
    /// so no property is null after construction unless a caller later assigns null.
    /// </summary>
    class CertProcessInfo
    {
        internal CertProcessInfo()
        {
            this.Id = Guid.Empty;
            this.Type = string.Empty;
            this.ProfileName = string.Empty;
            this.PathFile = string.Empty;
            this.Location = string.Empty;
            this.ThumbPrint = string.Empty;
            this.AuthToken = string.Empty;
            this.AuthTokenType = string.Empty;
        }

        /// <summary>
        /// Id
        /// </summary>
        internal Guid Id { get; set; }

        /// <summary>
        /// Typ certifikatu
        /// </summary>
        internal string Type { get; set; }

        /// <summary>
        /// Nazov profilu
        /// </summary>
        internal string ProfileName { get; set; }

        /// <summary>
        /// Nazov suboru certifikatu
        /// </summary>
        internal string PathFile { get; set; }

        /// <summary>
        /// Umiestnenie certifikatu
        /// </summary>
        internal string Location { get; set; }

        /// <summary>
        /// Otlacok certifikatu
        /// </summary>
        internal string ThumbPrint { get; set; }

        /// <summary>
        /// AuthToken
        /// </summary>
        internal string AuthToken { get; set; }

        /// <summary>
        /// AuthTokenType
        /// </summary>
        internal string AuthTokenType { get; set; }
    }
}
