using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.Abstractions.Support;

namespace Telbenix.SystemData.Models.Soft
{
    public class SoftwareInfo : ISoftwareInfo
    {
        private readonly Lazy<IEnumerable<IAntivirusInfo>> _antiviruses;

        /// <summary>
        /// Antivirus data is collected on first read of Antiviruses.
        /// </summary>
        public SoftwareInfo(Lazy<IEnumerable<IAntivirusInfo>> antiviruses)
        {
            _antiviruses = antiviruses;
        }

        public ICryptoProviders CryptoProviders { get; set; }
        public IEnumerable<IBrowserInfo> Browsers { get; set; }
        public IDrivers Drivers { get; set; }
        public IEnumerable<IAntivirusInfo> Antiviruses => _antiviruses.Value;
    }

    public class CryptoProviders : ICryptoProviders
    {
        public ICryptoPro CryptoPro { get; set; }
        public IVipNet VipNet { get; set; }
    }

    public class CryptoPro : ICryptoPro
    {
        public IVersionInfo Version { get; set; }
        public DateTime InstallDate { get; set; }
        public ILicense License { get; set; }

        public override string ToString() =>
            $"версия {Version?.FullVersion}, установлен {InstallDate:d}, лицензия активна {License?.IsActive}";
    }

    public class License : ILicense
    {
        public bool IsActive { get; set; }
        public ILicenseExtendData ExtendData { get; set; }
    }

    public class LicenseExtendData : ILicenseExtendData
    {
        public bool IsPerpetual { get; set; }
        public DateTime? ExpireDate { get; set; }
    }

    public class BrowserInfo : IBrowserInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public bool IsDefault { get; set; }
        public string RunCommand { get; set; }
        public InstallIn? InstallIn { get; set; }
    }

    public class DriverInfo : IDriverInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public DateTime? InstallDate { get; set; }
        public string InstallLocation { get; set; }
    }

    public class VipNet : IVipNet
    {
        public bool IsAnyCspProduct { get; set; }
        public IEnumerable<IVipNetProduct> Products { get; set; }
    }

    public class VipNetProduct : IVipNetProduct
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }

    public class Drivers : IDrivers
    {
        public IDriverInfo RuToken { get; set; }
        public IDriverInfo JaCarta { get; set; }
    }

    public class AntivirusInfo : IAntivirusInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public RealTimeStatus RealTimeStatus { get; set; }
        public SignatureStatus SignatureStatus { get; set; }
        public IAntivirusFormat WorkFormat { get; set; }
        public uint ProductState { get; set; }
        public DateTime? LastOperateDate { get; set; }
        public string RunCommand { get; set; }
    }

    public class AntivirusFormat : IAntivirusFormat
    {
        public bool Firewall { get; set; }
        public bool Antivirus { get; set; }
        public bool Antispyware { get; set; }
        public bool InternetSettings { get; set; }
        public bool UserAccountControl { get; set; }
    }
}
