using System;
using System.Collections.Generic;
using IxdeTro.Interface.Base;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Enums;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Models;

namespace Telbenix.SystemData.Abstractions.CryptoAdapter
{
    /// <summary>
    /// Сведения о Крипто-Про из системы (реестр, утилиты) и их изменение
    /// </summary>
    public interface ICryptoProInfoAdapter : ITokenLibHandler
    {
        /// <summary>
        /// Null when it cannot be told (no provider, tool failed).
        /// </summary>
        bool? IsLicenseValid();
        bool? IsLicenseValid(string majorVersion, string minorVersion);
        DateTime? InstallCryptoDate();
        LicenseInformation GetLicenseInfo(string majorVersion, string minorVersion);
        LicenseInformation GetLicenseInfo();
        CryptoProInstallStatusOfPasswordSave SetPasswordSaveAlways();
        string GetProductIdentificatorOfCurrentVersion();
        string GetCurrentLicense();
        bool? ActivateCryptoPro(string serial);
        bool? CheckRgnStatus();
        string GetCspVersion();
        int GetCurrentLicenseErrorLevel();
        void SetCurrentLicenseErrorLevel(int licErrorLevel);
        bool IsCryptoExist();
    }

    /// <summary>
    /// Параметры библиотек токенов в настройках криптопровайдера
    /// </summary>
    public interface ITokenLibHandler
    {
        Dictionary<string, string> GetLibStatus(TokenType tokenLib);
        Dictionary<string, string> SetLibStatus(TokenType tokenLib, Dictionary<string, string> statusParams);
    }

    /// <summary>
    /// Доступ к криптобиблиотеке: операции идут по одной
    /// </summary>
    public interface ICrossCryptoAdapter
    {
        T OperateWithIxdeTro<T>(Func<IIxdeTro, T> operation);
    }
}

namespace Telbenix.SystemData.Abstractions.CryptoAdapter.Models
{
    public class LicenseInformation
    {
        public bool IsActive { get; set; }
        public bool IsPerpetual { get; set; }
        /// <summary>
        /// Default when the expiry is unknown.
        /// </summary>
        public DateTime ExpTime { get; set; }
    }
}

namespace Telbenix.SystemData.Abstractions.CryptoAdapter.Enums
{
    public enum CryptoProInstallStatusOfPasswordSave
    {
        Unknown = 0,
        UnknownUnauthorized = 1,
        Already = 2,
        Set = 3,
        AlwaysSave = 4
    }
}
