using System;
using System.Collections.Generic;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Abstractions.Support;

namespace Telbenix.SystemData.Abstractions.Software
{
    public interface ISoftwareInfo
    {
        ICryptoProviders CryptoProviders { get; }
        IEnumerable<IBrowserInfo> Browsers { get; }
        IDrivers Drivers { get; }
        IEnumerable<IAntivirusInfo> Antiviruses { get; }
    }

    public interface ICryptoProviders
    {
        ICryptoPro CryptoPro { get; }
        IVipNet VipNet { get; }
    }

    public interface ICryptoPro
    {
        IVersionInfo Version { get; }
        DateTime InstallDate { get; }
        ILicense License { get; }
    }

    public interface ILicense
    {
        bool IsActive { get; }
        ILicenseExtendData ExtendData { get; }
    }

    public interface ILicenseExtendData
    {
        bool IsPerpetual { get; }
        DateTime? ExpireDate { get; }
    }

    public interface IVipNet
    {
        bool IsAnyCspProduct { get; }
        IEnumerable<IVipNetProduct> Products { get; }
    }

    public interface IVipNetProduct
    {
        string Name { get; }
        string Version { get; }
    }

    public interface IBrowserInfo
    {
        string Name { get; }
        string Version { get; }
        bool IsDefault { get; }
        string RunCommand { get; }
        InstallIn? InstallIn { get; }
    }

    public interface IDrivers
    {
        IDriverInfo RuToken { get; }
        IDriverInfo JaCarta { get; }
    }

    public interface IDriverInfo
    {
        string Version { get; }
        DateTime? InstallDate { get; }
        string InstallLocation { get; }
    }

    public interface IAntivirusInfo
    {
        string Name { get; }
        string Version { get; }
        RealTimeStatus RealTimeStatus { get; }
        SignatureStatus SignatureStatus { get; }
        IAntivirusFormat WorkFormat { get; }
    }

    /// <summary>
    /// Independent flags of what the antivirus covers
    /// </summary>
    public interface IAntivirusFormat
    {
        bool Firewall { get; }
        bool Antivirus { get; }
        bool Antispyware { get; }
        bool InternetSettings { get; }
        bool UserAccountControl { get; }
    }
}
