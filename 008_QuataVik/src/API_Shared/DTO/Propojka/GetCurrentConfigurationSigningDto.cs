/*
 * Plain data shape for signing settings: a masked certificate thumbprint, its UTC expiry, profile
 * name, signature type, store location, position and two option flags.
 */
using System;

namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationSigningDto
    {
        public string? CertificateThumbprintMask { get; set; }
        public DateTime? CertificateValidUntilUtc { get; set; }
        public string? ProfileName { get; set; }
        public string? SignatureType { get; set; }
        public string? StoreLocation { get; set; }
        public int? Position { get; set; }
        public bool AutoSelectCertificate { get; set; }
        public bool CertInfoNativeModal { get; set; }
    }
}
