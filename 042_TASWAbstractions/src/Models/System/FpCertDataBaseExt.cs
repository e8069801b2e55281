using System;

namespace TA.SW.Abstractions.Models.System
{
    public class FpCertDataBaseExt
    {
        public string CertThumbprint { get; set; }
        public DateTime CertExpDate { get; set; }
        public string OwnerGivenName { get; set; }
        public string OwnerSurName { get; set; }
        public string CompanyName { get; set; }
        public string CompanyInn { get; set; }
        public string CertBody { get; set; }
        public bool IsCertNewQES { get; set; }
        public bool IsFirstPerson { get; set; }
        public bool IncludeCryptoProLicense { get; set; }
    }
}
