using Helpers.Interfaces;
using IxdeTro.Interface.Base;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using TA.Domain.Enums.Crypto;
using TA.SW.Abstractions.Enums.Crypto;
using TA.SW.Abstractions.Models.Software.Crypto;
using TA.SW.Abstractions.Services.Common;

namespace TA.SW.Services.Impls.Software.Crypto;

/// <summary>
/// Linux twin of WindowsCryptoService: version, info, license and activation come from the base
/// class; installing answers NotSupported, and the Windows-only routes (their controller filter
/// stops them here) throw.
/// </summary>
public class LinuxCryptoService : BaseCryptoService
{
    public LinuxCryptoService(
        ILogger<LinuxCryptoService> logger,
        IIxdeTro ixdeTro,
        IFileDownloader fileDownloader,
        IFileSystemAssistant fileSystemAssistant,
        ICryptoProInfoAdapter cryptoProInfoAdapter,
        IDataCollector dataCollector)
        : base(logger, ixdeTro, fileDownloader, fileSystemAssistant, cryptoProInfoAdapter, dataCollector)
    {
    }

    public override CryptoProviderInstallationResult InstallCryptoPro(string installerPath, CryptoProviderSetupDescription setupDescription)
    {
        Logger.LogWarning("Установка криптопровайдера на Linux не поддерживается");
        return CryptoProviderInstallationResult.NotSupported;
    }

    public override CryptoProviderDeleteResult UnInstallCryptoProvider(CryptoProviderDelete cryptoProviderDelete) =>
        throw new PlatformNotSupportedException();

    public override Task<bool> CheckSerial(string serialNumber, string dllLink) => throw new PlatformNotSupportedException();

    public override Task CleanCryptoProvider(CryptoProCleaningDescription cleaningDescription) => throw new PlatformNotSupportedException();

    public override Dictionary<string, string> GetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib) =>
        throw new PlatformNotSupportedException();

    public override Dictionary<string, string> SetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib, Dictionary<string, string> statusParams) =>
        throw new PlatformNotSupportedException();
}
