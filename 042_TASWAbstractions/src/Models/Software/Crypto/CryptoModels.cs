using System;
using TA.Domain.Enums.Crypto;

namespace TA.SW.Abstractions.Models.Software.Crypto
{
    // The crypto-provider DTOs, written from the controllers and services that fill and read them.
    public class CryptoProviderVersionInfo
    {
        public CryptoProviderType Type { get; set; }
        public string Version { get; set; }
        public override string ToString() => $"{Type} {Version}";
    }

    public class CryptoProviderInfo
    {
        public bool IsVipNet { get; set; }
        public string Major { get; set; }
        public string Minor { get; set; }
        public string Build { get; set; }
        public bool IsActive { get; set; }
        public bool IsPerpetual { get; set; }
        public DateTime? LicenseExpirationDate { get; set; }
    }

    public class License
    {
        public string UserName { get; set; }
        public string OrganizationName { get; set; }
        public string LicenseKey { get; set; }
    }

    public class CryptoProviderSetupDescription
    {
        public CryptoProviderType CryptoProviderType { get; set; }
        public string SetupUrl { get; set; }
        public bool SilentInstall { get; set; }
        public License License { get; set; }
    }

    public class CryptoProUpdateDescription
    {
        public CryptoProviderType CryptoProviderType { get; set; }
        public string SetupUrl { get; set; }
        public bool SilentInstall { get; set; }
        public string LicenseKey { get; set; }
    }

    public class CryptoProCleaningDescription
    {
        public string SetupUrl { get; set; }
        public bool Silent { get; set; }
    }

    public class CryptoProviderActivateInfo
    {
        public string Serial { get; set; }
    }

    public class CryptoProviderDelete
    {
        public CryptoProviderType Type { get; set; }
        public bool Silent { get; set; }
    }

    public class CryptoProviderDeleteResult
    {
        public CryptoProviderDeleteResult(int exitCode) => ExitCode = exitCode;
        public int ExitCode { get; }
        public bool SystemError { get; set; }
        public bool UserCancel { get; set; }
        public bool GlobalError { get; set; }
        public bool OtherError { get; set; }
    }

    public class FindedLicenseInfo
    {
        public string Serial { get; set; }
    }

    public class LicenseLevelInfo
    {
        public int LicenseErrorLevel { get; set; }
    }

    public class TokenDriverValidationResult
    {
        public bool IsValid { get; set; }
    }
}
