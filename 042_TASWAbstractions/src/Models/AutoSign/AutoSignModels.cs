using System;
using TA.DB.Abstractions.Enums;
using TA.SW.Abstractions.Models.Base;

namespace TA.SW.Abstractions.Models.AutoSign.Input
{
    // The auto-sign DTOs, written from AutoSignService that fills and reads them.
    public class OrgAuthData : AuthDataBase
    {
        public string Inn { get; set; }
    }

    public class AutoSignSettingsDto
    {
        public OrgAuthData OrgAuthData { get; set; }
        public FpCertDataBase FpCertDataBase { get; set; }
    }
}

namespace TA.SW.Abstractions.Models.AutoSign.Output
{
    public class FpCertData : FpCertDataBase
    {
        public CertStatus CertStatus { get; set; }
    }

    public class OrgData
    {
        public Guid AbonentId { get; set; }
        public string Name { get; set; }
        public string Inn { get; set; }
    }

    public class AutoSignInfo
    {
        public Guid OrgId { get; set; }
        public FpCertData FpCertData { get; set; }
        public OrgData OrgData { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsExpired { get; set; }
    }
}
