using System;

namespace TA.SW.Abstractions.Models.Software.Crypto.v2.Info
{
    public class CryptoProviderInfoV2
    {
        public CryptoProInfo CryptoProInfo { get; set; }
        public bool IsVipNet { get; set; }
    }

    public class CryptoProInfo
    {
        public string Major { get; set; }
        public string Minor { get; set; }
        public string Build { get; set; }
        public CryptoProLicenseInfo License { get; set; }
    }

    public class CryptoProLicenseInfo
    {
        public bool SuccessExtendExtract { get; set; }
        public bool IsActive { get; set; }
        public CryptoProLicenseExtendData ExtendData { get; set; }
    }

    public class CryptoProLicenseExtendData
    {
        public bool IsPerpetual { get; set; }
        public DateTime? ExpDate { get; set; }
    }
}
