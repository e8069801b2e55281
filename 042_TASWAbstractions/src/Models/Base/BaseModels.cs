using System;

namespace TA.SW.Abstractions.Models.Base
{
    // Shared by the auto-sign DTOs, written from AutoSignService that fills and reads them.
    public class AuthDataBase
    {
        public Guid AbonentId { get; set; }
        public string Name { get; set; }
        public string AccessToken { get; set; }
    }

    public class FpCertDataBase
    {
        public string CertThumbprint { get; set; }
        public DateTime CertExpDate { get; set; }
        public string OwnerGivenName { get; set; }
        public string OwnerSurName { get; set; }
        public string CompanyName { get; set; }
        public string CompanyInn { get; set; }
        public string CertBody { get; set; }
        public bool IncludeCryptoProLicense { get; set; }
    }
}
