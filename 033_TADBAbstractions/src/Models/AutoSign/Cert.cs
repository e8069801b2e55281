/*
 * Certificate record with owner and company details, stored Body and Password strings, an
 * ExpireDate and a CertStatus; it refers back to the one AutoSignSettings that uses it.
 */
using System;

using TA.DB.Abstractions.Enums;

namespace TA.DB.Abstractions.Models.AutoSign
{
    public class Cert
    {
        public Guid Id { get; set; }

        public string Thumb { get; set; }

        public DateTime ExpireDate { get; set; }

        public string OwnerGivenName { get; set; }

        public string OwnerSurName { get; set; }

        public string CompanyName { get; set; }

        public string CompanyInn { get; set; }

        public string Body { get; set; }

        public string Password { get; set; }

        public string SearchString { get; set; }

        /// <summary>
        /// A new instance starts as Normal, the zero value.
        /// </summary>
        public CertStatus Status { get; set; }

        public bool HasIntegratedLicense { get; set; }

        public virtual AutoSignSettings AutoSignSettings { get; set; }
    }
}
