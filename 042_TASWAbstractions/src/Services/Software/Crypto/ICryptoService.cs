/*
 * A contract for the crypto provider: reads installed version and info in two formats, and
 * installs asynchronously from a setup description or synchronously from an installer path. It
 * also cleans, activates, uninstalls, checks serials and the license error level, and reads or
 * writes token library status as string dictionaries keyed by provider and token type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TA.Domain.Enums.Crypto;
using TA.SW.Abstractions.Enums.Crypto;
using TA.SW.Abstractions.Models.Software.Crypto;
using TA.SW.Abstractions.Models.Software.Crypto.v2.Info;
using IxdeTro.Interface.Base;

namespace TA.SW.Abstractions.Services.Software.Crypto
{
    public interface ICryptoService
    {
        CryptoProviderVersionInfo GetInstalledCryptoProviderVersionInfo();
        CryptoProviderInfo GetInstalledCryptoProviderInfo();
        CryptoProviderInfoV2 GetInstalledCryptoProviderInfo2();
        Task<CryptoProviderInstallationResult> InstallCryptoProvider(CryptoProviderSetupDescription setupDescription);
        Task CleanCryptoProvider(CryptoProCleaningDescription cleaningDescription);
        CryptoProviderInstallationResult InstallCryptoPro(string installerPath, CryptoProviderSetupDescription setupDescription);
        /// <summary>
        /// The result is a nullable bool, so callers need a third branch for null besides true and
        /// false.
        /// </summary>
        bool? ActivateCryptoProvider(CryptoProviderActivateInfo activateInfo);
        CryptoProviderDeleteResult UnInstallCryptoProvider(CryptoProviderDelete cryptoProviderDelete);
        string GetCurrentSerial();
        Task<bool> CheckSerial(string serialNumber, string dllLink);
        LicenseLevelInfo GetLicenseErrorLevel();
        void SetLicenseErrorLevel(LicenseLevelInfo licenseLevelInfo);
        Dictionary<string, string> GetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib);
        Dictionary<string, string> SetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib, Dictionary<string, string> statusParams);
    }
}
