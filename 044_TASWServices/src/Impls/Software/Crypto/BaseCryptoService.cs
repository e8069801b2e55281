/*
 * Provides the shared part of a crypto provider service: it looks up the installed CSP, reports
 * its version and license state, installs a provider from a downloaded installer and passes
 * license and activation calls through to the adapter. Version lookups go through GetCspVersion,
 * which turns any lookup failure into null, so callers decide whether a missing provider means
 * null or CryptoProviderNotFoundException. Installation creates a temp folder, downloads the
 * installer into it, hands the file path to the subclass's InstallCryptoPro and deletes the folder
 * afterwards. Subclasses supply installation, removal, serial checks, cleaning and library status.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helpers.Interfaces;
using Microsoft.Extensions.Logging;
using TA.SW.Abstractions.Enums.Crypto;
using TA.SW.Abstractions.Exceptions.Crypto;
using TA.SW.Abstractions.Models.Software.Crypto;
using TA.SW.Abstractions.Models.Software.Crypto.v2.Info;
using TA.SW.Abstractions.Services.Common;
using TA.SW.Abstractions.Services.Software.Crypto;
using TA.SW.Services.Helpers;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Support;
using CryptoProviderType = TA.Domain.Enums.Crypto.CryptoProviderType;
using Helpers.SystemInfo;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Models;

namespace TA.SW.Services.Impls.Software.Crypto;

public abstract class BaseCryptoService : ICryptoService
{
    protected readonly IFileDownloader FileDownloader;
    protected readonly IFileSystemAssistant FileSystemAssistant;
    protected readonly ILogger<BaseCryptoService> Logger;
    protected readonly ICryptoProInfoAdapter CryptoProInfoAdapter;
    /// <summary>
    /// Used only to read the VipNet presence flag reported in the provider info results.
    /// </summary>
    private readonly IDataCollector _dataCollector;
    protected readonly IIxdeTro IxdeTro;

    protected BaseCryptoService(
        ILogger<BaseCryptoService> logger,
        IIxdeTro ixdeTro,
        IFileDownloader fileDownloader,
        IFileSystemAssistant fileSystemAssistant,
        ICryptoProInfoAdapter cryptoProInfoAdapter,
        IDataCollector dataCollector
    )
    {
        Logger = logger;
        IxdeTro = ixdeTro;
        FileDownloader = fileDownloader;
        FileSystemAssistant = fileSystemAssistant;
        CryptoProInfoAdapter = cryptoProInfoAdapter;
        _dataCollector = dataCollector;
    }

    public abstract CryptoProviderInstallationResult InstallCryptoPro(
        string installerPath,
        CryptoProviderSetupDescription setupDescription
    );

    public abstract CryptoProviderDeleteResult UnInstallCryptoProvider(CryptoProviderDelete cryptoProviderDelete);

    public abstract Task<bool> CheckSerial(string serialNumber, string dllLink);

    public abstract Task CleanCryptoProvider(CryptoProCleaningDescription cleaningDescription);

    public abstract global::System.Collections.Generic.Dictionary<string, string> GetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib);

    public abstract global::System.Collections.Generic.Dictionary<string, string> SetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib,global::System.Collections.Generic.Dictionary<string, string> statusParams);

    /// <summary>
    /// Returns null when neither provider type is found.
    /// </summary>
    public CryptoProviderVersionInfo GetInstalledCryptoProviderVersionInfo()
    {
        Logger.LogInformation("Пытаемся получить информацию об установленном криптопровайдере");

        // CryptoPro is tried first, and CryptoServerCsp is used only when CryptoPro yields null.
        return GetInstalledCryptoProviderInfo(CspType.CryptoPro) ?? GetInstalledCryptoProviderInfo(CspType.CryptoServerCsp);
    }

    public CryptoProviderInfo GetInstalledCryptoProviderInfo()
    {
        Logger.LogInformation("Пытаемся собрать информацию об установленном криптопровайдере");

        // A missing CryptoPro gives null here, whereas the V2 variant throws in the same case.
        var cspInfo = GetCspVersion(CspType.CryptoPro);
        if (cspInfo == null)
        {
            Logger.LogInformation("Крипто про не найден...");
            return null;
        }

        var cryptoProInfo = CryptoProInfoAdapter.GetLicenseInfo(cspInfo.MajorVer.ToString(),
            cspInfo.MinorVer.ToString());

        return new CryptoProviderInfo
        {
            IsVipNet = _dataCollector.GetSoftwareInfo?.CryptoProviders?.VipNet?.IsAnyCspProduct ?? false,
            Major = cspInfo.MajorVer.ToString(),
            Minor = cspInfo.MinorVer.ToString(),
            Build = cspInfo.BuildVer.ToString(),
            IsActive = cryptoProInfo.IsActive,
            IsPerpetual = cryptoProInfo.IsPerpetual,
            LicenseExpirationDate = cryptoProInfo.ExpTime
        };
    }

    public CryptoProviderInfoV2 GetInstalledCryptoProviderInfo2()
    {
        Logger.LogInformation("Пытаемся собрать информацию об установленном криптопровайдере для версии 2");

        // Only the CryptoPro type is looked up here, with no CryptoServerCsp fallback.
        var cspInfo = GetCspVersion(CspType.CryptoPro);
        if (cspInfo == null)
        {
            throw new CryptoProviderNotFoundException();
        }

        var cryptoProInfo = CryptoProInfoAdapter.GetLicenseInfo(cspInfo.MajorVer.ToString(),
            cspInfo.MinorVer.ToString());

        // The license is read from two sources: the adapter's license info above and this
        // validation result, and the two are reconciled below.
        var isActive = IxdeTro.ValidateLicense(CspType.CryptoPro);

        var cryptoProInfoV2 =  new CryptoProviderInfoV2
        {
            CryptoProInfo = new CryptoProInfo
            {
                Build = cspInfo.BuildVer.ToString(),
                Major = cspInfo.MajorVer.ToString(),
                Minor = cspInfo.MinorVer.ToString()
            },
            IsVipNet = _dataCollector.GetSoftwareInfo?.CryptoProviders?.VipNet?.IsAnyCspProduct ?? false,
        };


        // When the adapter gave nothing, or the two sources disagree on activity, the validation
        // result decides IsActive and no extended data is attached, with SuccessExtendExtract set
        // to false.
        if (cryptoProInfo == null)
        {
            cryptoProInfoV2.CryptoProInfo.License = new CryptoProLicenseInfo
                { SuccessExtendExtract = false, IsActive = isActive.IsValid };
        }
        else if (isActive.IsValid != cryptoProInfo.IsActive)
        {
            cryptoProInfoV2.CryptoProInfo.License = new CryptoProLicenseInfo
                { SuccessExtendExtract = false, IsActive = isActive.IsValid };
        }
        else
        {
            cryptoProInfoV2.CryptoProInfo.License = GetLicenseInfo(cryptoProInfo);
        }

        return cryptoProInfoV2;
    }

    /// <summary>
    /// Builds license details from the adapter's data, used only when it agrees with the validation
    /// result.
    /// </summary>
    private static CryptoProLicenseInfo GetLicenseInfo(LicenseInformation licenseComInfo)
    {
        var success = true;
        var licenseData = new CryptoProLicenseExtendData
        {
            IsPerpetual = licenseComInfo.IsPerpetual,
            ExpDate = licenseComInfo.IsPerpetual ? null : licenseComInfo.ExpTime
        };

        // On non-Windows systems an inactive license yields no extended data and marks the
        // extraction as unsuccessful; on Windows the data is kept whatever the activity.
        if (!OsTypeHelper.IsWindows() && !licenseComInfo.IsActive)
        {
            success = false;
            licenseData = null;
        }

        return new CryptoProLicenseInfo
        {
            SuccessExtendExtract = success, IsActive = licenseComInfo.IsActive, ExtendData = licenseData
        };
    }

    public async Task<CryptoProviderInstallationResult> InstallCryptoProvider(
        CryptoProviderSetupDescription setupDescription
    )
    {
        Logger.LogInformation("Начинаем установку криптопровайдера");
        if (setupDescription == null)
        {
            throw new ArgumentNullException(nameof(setupDescription));
        }

        // The folder is created before the try so the finally block can remove it whether the
        // download, the install or the type check fails.
        var tempPath = CreateTempFolder();
        try
        {
            var installerPath = await DownloadFile(setupDescription.SetupUrl, tempPath);

            Logger.LogInformation("Устанавливаем криптопровайдер");
            // Only CryptoPro is dispatched to the subclass; any other type throws
            // ArgumentException, which the catch below logs and rethrows like any other failure.
            var installResult =
                setupDescription.CryptoProviderType switch
                {
                    CryptoProviderType.CryptoPro => InstallCryptoPro(installerPath, setupDescription),
                    _ => throw new ArgumentException(
                        $"Установка для криптопровайдера типа [{setupDescription.CryptoProviderType}] не поддерживается!"
                    )
                };

            return installResult;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ошибка при установке криптопровайдера.");
            throw;
        }
        finally
        {
            FileSystemAssistant.TryDeleteDirectory(tempPath);
        }
    }

    public LicenseLevelInfo GetLicenseErrorLevel()
    {
        // Both getting and setting the error level first check that the provider exists and throw
        // CryptoProviderNotFoundException otherwise.
        if (!CryptoProInfoAdapter.IsCryptoExist())
        {
            throw new CryptoProviderNotFoundException();
        }


        return new LicenseLevelInfo
        {
            LicenseErrorLevel = CryptoProInfoAdapter.GetCurrentLicenseErrorLevel()
        };
    }

    public void SetLicenseErrorLevel(LicenseLevelInfo licenseLevelInfo)
    {
        if (!CryptoProInfoAdapter.IsCryptoExist())
        {
            throw new CryptoProviderNotFoundException();
        }


        CryptoProInfoAdapter.SetCurrentLicenseErrorLevel(licenseLevelInfo.LicenseErrorLevel);
    }

    public string GetCurrentSerial()
    {
        // Called only for its side effect: it throws CryptoProviderNotFoundException when
        // CryptoPro is absent, so the serial is read only from an installed provider.
        GetInstalledCryptoProviderInfo2();

        return CryptoProInfoAdapter.GetCurrentLicense();
    }

    public bool? ActivateCryptoProvider(CryptoProviderActivateInfo activateInfo)
    {
        var serial = activateInfo.Serial;

        // Hyphens are stripped before activation, so "AAAA-BBBB" is passed on as "AAAABBBB".
        if (serial.Contains('-'))
        {
            serial = serial.Replace("-", string.Empty);
        }

        // The nullable result is returned as the adapter gives it.
        return CryptoProInfoAdapter.ActivateCryptoPro(serial);
    }

    protected static string CreateTempFolder()
    {
        // A new GUID names the folder, so each install gets its own directory under the system
        // temp path.
        var folderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folderPath);
        return folderPath;
    }

    protected async Task<string> DownloadFile(string url, string folderPath)
    {
        Logger.LogInformation($"Скачиваем файл по указанной ссылке: {url}. Папка для скачивания: {folderPath}");
        var fileName = url.Split('/').Last();
        var path = Path.Combine(folderPath, fileName);
        try
        {
            await FileDownloader.Download(url, path);

            return path;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ошибка при скачивании установщика.");
            // Any download failure is logged and rethrown as DownloadException with the original
            // as inner exception.
            throw new DownloadException(e.Message, e);
        }
    }

    private CryptoProviderVersionInfo GetInstalledCryptoProviderInfo(CspType cspType)
    {
        var cspInfo = GetCspVersion(cspType);
        if (cspInfo == null)
        {
            return null;
        }

        return new CryptoProviderVersionInfo
        {
            Type = CryptoProviderTypesMapper.Map(cspType), Version = string.Join('.', cspInfo.MajorVer, cspInfo.MinorVer, cspInfo.BuildVer)
        };
    }

    /// <summary>
    /// Any exception from the lookup is logged as a warning and turned into null, which every
    /// caller in this class treats as the provider being absent.
    /// </summary>
    private ICspVersion GetCspVersion(CspType cspType)
    {
        try
        {
            Logger.LogInformation($"Ищем информацию о криптопровайдере типа [{cspType}]");
            var cspInfo = IxdeTro.GetCspVersion(cspType);
            Logger.LogInformation($"Криптопровайдер типа [{cspType}] - найден");
            return cspInfo;
        }
        catch (Exception e)
        {
            Logger.LogWarning(e, $"Криптопровайдер типа [{cspType}] - не найден");
            return null;
        }
    }
}
