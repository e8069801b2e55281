/*
 * Reads and changes the settings of an installed Windows cryptographic service provider through
 * the registry, a COM license object and elevated reg.exe runs. Installation data is found by
 * probing installer product codes under the LocalSystem installer branch. It is cached in
 * _foundCspInfo, which TryGetRegistryInfo fills and which the version, install date, product
 * identifier, activation and license-key reads all start from. License validity comes from the
 * version string split into major and minor parts, mapped to a product code and passed to the COM
 * object's GetExpireDate. Reads use the .NET registry API directly. Writes that need elevation go
 * through IProcessRunner with reg.exe, and their arguments are quoted by QuoteArgument.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Enums;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Models;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.Service.Windows.Helper;
using Telbenix.SystemData.Service.Windows.Models;

namespace Telbenix.SystemData.Service.Windows;

using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using Telbenix.SystemData.InternalAbstractions.Models;
using Microsoft.Extensions.DependencyInjection;
using IxdeTro.Interface.Base;

/// <summary>
/// Serves both the provider info interface and the token library handler. Two results are kept in
/// fields for the life of the instance: the installation data once it is found, and the
/// password-save status. Everything else is read from the registry at call time.
/// </summary>
public class CryptoProInfoAdapter : ICryptoProInfoAdapter, ITokenLibHandler
{
    /// <summary>
    /// GetLicenseKeyPath compares against this boundary as a System.Version with three components.
    /// Providers at or above it keep LicErrorLevel under Cryptography\CurrentVersion\Parameters,
    /// and older ones under Settings\KeyDevices.
    /// </summary>
    private const string ControlCspVersion = "5.0.12800";

    private readonly ILogger<CryptoProInfoAdapter> _logger;

    private readonly IProcessRunner _processRunner;

    /// <summary>
    /// Информация по установленной версии носителя Криптографии 
    /// Ленивая инициализация.
    /// </summary>
    private CspRegistryData _foundCspInfo;

    /// <summary>
    /// Кэшированное значение настройки безопасности работы с сертификатом
    /// </summary>
    private CryptoProInstallStatusOfPasswordSave _installStatusOfPasswordSaveCache;

    public CryptoProInfoAdapter(ILogger<CryptoProInfoAdapter> logger,
                                IServiceProvider serviceProvider)
    {
        _logger = logger;
        // GetRequiredService throws when no IProcessRunner is registered, so the adapter cannot be
        // built without one. The runner carries every elevated reg.exe or cmd.exe call in this
        // class.
        _processRunner = serviceProvider.GetRequiredService<IProcessRunner>();
    }

    /// <summary>
    /// Returns null in three cases: no version is known, the version has fewer than two
    /// dot-separated parts, or the check throws. For "5.0.12800" the split gives "5" and "0", which
    /// are passed to IsLicenseValid(string, string).
    /// </summary>
    public bool? IsLicenseValid()
    {
        var currentVersion = this.GetCspVersion();
        if (string.IsNullOrWhiteSpace(currentVersion))
        {
            return null;
        }

        try
        {
            var versions = currentVersion.Split('.');
            if (versions.Length >= 2)
            {
                return IsLicenseValid(versions[0], versions[1]);
            }

        }
        catch (Exception e)
        {
            _logger.LogError(
                e,
                "Ошибка при попытке узнать валидность лицензии КриптоПро для windows. При этом версия КриптоПро [{CurrentVersion}]",
                currentVersion);
        }

        return null;
    }

    /// <summary>
    /// The date is null both when the provider is not found and when neither the InstallDate value
    /// nor the install directory gave a date.
    /// </summary>
    public DateTime? InstallCryptoDate()
    {
        if (!TryGetRegistryInfo())
        {
            _logger.LogWarning(
                               "Не удалось получить инфу по КриптоПро из реестра. Дата установки будет пустая!");
            return null;
        }

        return _foundCspInfo.DateOfInstall;
    }

    /// <summary>
    /// true - лицензия бессрочная или срок её действия не окончен,
    /// false - срок действия окончен или дату получить не удалось,
    /// null - ошибка при проверке
    /// </summary>
    /// <param name="majorVersion">мажорная версия, например 5</param>
    /// <param name="minorVersion">минорная версия, например 0</param>
    /// <returns></returns>
    public bool? IsLicenseValid(string majorVersion, string minorVersion)
    {
        try
        {
            var exredDate = GetExpireDate(majorVersion, minorVersion);
            // A missing expiry is reported as false, not null. Exceptions from creating the COM
            // object or calling it reach the catch and give null.
            if (exredDate == null)
            {
                return false;
            }

            // An OLE Automation date of 0.0 is read as a license without an end date, so it counts
            // as valid alongside any expiry still in the future.
            if (exredDate!.Value.ToOADate() == 0.0 ||
                exredDate > DateTime.Now)
            {
                return true;
            }

            if (DateTime.Now > exredDate)
            {
                return false;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при проверки лицензии Крипто-Про!");
        }

        return null;
    }

    /// <summary>
    /// Builds the license description from the same expiry date. A zero date gives active and
    /// perpetual, a future date gives active only, and a past date leaves both flags at their
    /// defaults. ExpTime is set in every case, including the zero date. The result is null when the
    /// date is missing or an error occurs.
    /// </summary>
    public LicenseInformation GetLicenseInfo(string majorVersion, string minorVersion)
    {
        LicenseInformation info;
        try
        {
            var exredDate = GetExpireDate(majorVersion, minorVersion);
            if (exredDate == null)
            {
                return null;
            }

            info = new LicenseInformation();

            if (exredDate!.Value.ToOADate() == 0.0)
            {
                info.IsActive = true;
                info.IsPerpetual = true;
            }
            else if (exredDate > DateTime.Now)
            {
                info.IsActive = true;
            }

            info.ExpTime = exredDate.Value;
            return info;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при проверки лицензии Крипто-Про!");
        }

        return null;
    }

    /// <summary>
    /// Same version split as the parameterless IsLicenseValid, but returns the full
    /// LicenseInformation, or null on a missing version, a single-part version or an error.
    /// </summary>
    public LicenseInformation GetLicenseInfo()
    {
        string currentVersion = this.GetCspVersion();
        if (string.IsNullOrWhiteSpace(currentVersion))
        {
            return null;
        }

        try
        {
            var versions = currentVersion.Split('.');
            if (versions.Length >= 2)
            {
                return GetLicenseInfo(versions[0], versions[1]);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(
                e,
                "Ошибка при попытке узнать валидность лицензии КриптоПро для windows. При этом версия КриптоПро [{CurrentVersion}]",
                currentVersion);
        }

        return null;
    }

    /// <summary>
    /// Writes the DWORD AuthPositions = 307 under the provider's Parameters key in HKLM, creating
    /// Parameters when it is absent. It reports Already when the value is an int equal to 307.
    /// Every outcome, including the failures, is stored in the cache field, so a later call on this
    /// instance returns the first result without touching the registry again.
    /// </summary>
    public CryptoProInstallStatusOfPasswordSave SetPasswordSaveAlways()
    {
        if (_installStatusOfPasswordSaveCache != 0)
        {
            //Производим установки только один раз.
            //в этом же процессе.
            //из-за блокировки мема у КП закэшируем это.
            return _installStatusOfPasswordSaveCache;
        }

        try
        {
            // HKLM\Software\Crypto Pro\Cryptography\CurrentVersion\Parameters 

            var subKey = @"Software\Crypto Pro\Cryptography\CurrentVersion";

            // On a 64-bit OS the WOW6432Node path is named explicitly rather than picking a
            // registry view. The key is opened writable, so missing rights end in one of the
            // access catches below.
            if (Environment.Is64BitOperatingSystem)
            {
                subKey = @"Software\WOW6432Node\Crypto Pro\Cryptography\CurrentVersion";
            }

            using (RegistryKey subdomainsRegistryKey =
                   Registry.LocalMachine.OpenSubKey(subKey, true))
            {
                if (subdomainsRegistryKey == null)
                {
                    // This plain Exception reaches the last catch and yields Unknown.
                    throw new Exception("Не удалось найти дефолтный куст Крипто Про");
                }

                using (var parametrKey = CheckExistKey(subdomainsRegistryKey, "Parameters"))
                {
                    // ReSharper disable once ConvertTypeCheckToNullCheck
                    var val = parametrKey.GetValue("AuthPositions");
                    // The pattern requires a boxed int. A value stored as the string "307", or as
                    // any other type, does not match and is overwritten with a DWORD.
                    if (val is int authPositionsOldValue && authPositionsOldValue == 307)
                    {
                        return _installStatusOfPasswordSaveCache =
                                   CryptoProInstallStatusOfPasswordSave.Already;
                    }

                    int newVal = 307;

                    parametrKey.SetValue("AuthPositions", newVal, RegistryValueKind.DWord);

                    return _installStatusOfPasswordSaveCache =
                               CryptoProInstallStatusOfPasswordSave.Set;
                }
            }
        }
        catch (SecurityException e)
        {
            // SecurityException and UnauthorizedAccessException both map to UnknownUnauthorized.
            // Any other error maps to Unknown. Each result is cached like a success.
            _logger.LogError(
                             e,
                             "Не удалось установить флаг сохранения пароля по причине не достаточности прав!");
            return _installStatusOfPasswordSaveCache = CryptoProInstallStatusOfPasswordSave.UnknownUnauthorized;
        }
        catch (UnauthorizedAccessException e)
        {
            _logger.LogError(
                             e,
                             "Не удалось установить флаг сохранения пароля по причине не достаточности прав!");
            return _installStatusOfPasswordSaveCache = CryptoProInstallStatusOfPasswordSave.UnknownUnauthorized;
        }
        catch (Exception e)
        {
            _logger.LogError(
                             e,
                             "Не удалось установить флаг сохранения пароля");
            return _installStatusOfPasswordSaveCache = CryptoProInstallStatusOfPasswordSave.Unknown;
        }
    }

    public string GetProductIdentificatorOfCurrentVersion()
    {
        if (!TryGetRegistryInfo())
        {
            _logger.LogWarning(
                               "Не удалось получить инфу по КриптоПро из реестра. Получение крипто-провайдера не возможно!");
            return null;
        }

        // Only major and minor go into the lookup. For example, 5.0.12800 and 5.0.13000 both ask
        // CpCspProductCodes for "5.0".
        return CpCspProductCodes.GetProductCodeByVersion(
             $"{_foundCspInfo.VersionInfo.Major}.{_foundCspInfo.VersionInfo.Minor}");
    }

    /// <summary>
    /// ProductID is read first through the registry API. Only SecurityException or
    /// UnauthorizedAccessException switches to the elevated cmd/reg.exe path; other exceptions from
    /// the direct read reach the caller. The result is null when no provider is found or no
    /// ProductID value exists.
    /// </summary>
    public string GetCurrentLicense()
    {
        if (!TryGetRegistryInfo())
        {
            _logger.LogWarning(
                               "Не удалось получить инфу по КриптоПро из реестра. Получение крипто-провайдера не возможно!");
            return null;
        }

        try
        {
            return GetLicenseByLangProvider();
        }
        catch (SecurityException e)
        {
            _logger.LogWarning(
                               e,
                               "Ошибка при попытке получить данные из реестра средствами шарпов. Попробуем сделать это с помощью консольной утилиты");
        }
        catch (UnauthorizedAccessException e)
        {
            _logger.LogWarning(
                               e,
                               "Ошибка при попытке получить данные из реестра средствами шарпов. Попробуем сделать это с помощью консольной утилиты");
        }

        return GetLicenseByRegExe();
    }

    public bool? ActivateCryptoPro(string serial)
    {
        if (!TryGetRegistryInfo())
        {
            _logger.LogWarning(
                               "Не удалось получить инфу по КриптоПро из реестра. Активация производиться не будет!");
            return null;
        }

        // /reg:64 on a 64-bit OS makes reg.exe write the 64-bit view, the same view
        // GetCspRegistryData read RegistryEntryLocation from. /F overwrites an existing ProductID
        // without a prompt.
        var reg = Environment.Is64BitOperatingSystem ? " /reg:64" : "";
        var regAddCmd = @"add HKEY_LOCAL_MACHINE\" + _foundCspInfo.RegistryEntryLocation +
                        " /v ProductID /t REG_SZ /d " + QuoteArgument(serial) + reg + " /F";
        _logger.LogTrace($"Команда для запуска : {regAddCmd}");
        try
        {
            var result = _processRunner.RunProcess(
                                                   new ProcessRunArgs()
                                                   {
                                                       Name = "reg.exe",
                                                       Arguments = regAddCmd,
                                                       RunAsAdmin = true
                                                   });

            // Returns false only when the process did not finish. A finished process leads to true
            // whatever its exit code, which is only logged.
            if (!result.IsProcessEndWork)
            {
                _logger.LogWarning("Не удалось запустить процесс добавление ключа в реестр!");
                return false;
            }

            _logger.LogInformation($"Код выхода команды по добавлению ключа в реестр {result.ExitCode}");
        }
        catch (Win32Exception e) //Обработка uac
        {
            _logger.LogError(e, $"Не удалось [{e.NativeErrorCode}]");
            // 1223 is the Win32 code for an operation cancelled by the user, here a declined UAC
            // prompt, and gives false. Any other Win32 error gives null.
            if (e.NativeErrorCode == 1223)
            {
                _logger.LogWarning("Действие отменено пользователем!");
                return false;
            }

            return null;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при попытке активировать КП");
            return null;
        }

        return true;
    }

    /// <summary>
    /// Returns true when any subkey of the provider's Random key has its own Default subkey, and
    /// false when none has. Any stops at the first match, and each probed subkey is disposed inside
    /// the lambda. The null-conditional yields null when Random itself is missing, the same value
    /// returned after an exception.
    /// </summary>
    public bool? CheckRgnStatus()
    {
        try
        {
            var dsch = @"Software\Crypto Pro\Cryptography\CurrentVersion\Random";

            if (Environment.Is64BitOperatingSystem)
            {
                dsch = @"Software\WOW6432Node\Crypto Pro\Cryptography\CurrentVersion\Random";
            }

            using (RegistryKey subdomainsRegistryKey =
                   Registry.LocalMachine.OpenSubKey(dsch))
            {
                return subdomainsRegistryKey?
                       .GetSubKeyNames().Any(
                                             subKeyName =>
                                             {
                                                 using (var subKey =
                                                        subdomainsRegistryKey.OpenSubKey(
                                                                                subKeyName + "\\Default"))
                                                 {
                                                     return subKey != null;
                                                 }
                                             });
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e,
                             "Во время проверки на наличие установленного ДСЧ в Крипто-Про произошла ошибка!");
            return null;
        }
    }

    /// <summary>
    /// Основной стойкий метод для получения версии - на него будем опираться сдесь
    /// и плюс на его основе проводить соответсвующие мероприятия по валидации лицензии крипто-про
    /// </summary>
    /// <returns></returns>
    public string GetCspVersion()
    {
        if (!TryGetRegistryInfo())
        {
            _logger.LogWarning(
                               "Не удалось получить инфу по КриптоПро из реестра. Версия будет пустая!");
            return null;
        }

        // This is the raw DisplayVersion string, such as "5.0.12800". Callers split it on dots or
        // parse it with System.Version.
        return _foundCspInfo.Version;
    }


    /// <summary>
    /// Any failure returns 0. That includes a missing provider, because new Version(null) throws
    /// inside GetLicenseKeyPath, and a missing key. Convert.ToInt32 on an absent value (null) also
    /// gives 0, so 0 does not separate level zero from no data.
    /// </summary>
    public int GetCurrentLicenseErrorLevel()
    {
        try
        {
            var licenseKeyPath = GetLicenseKeyPath();
            using (var licenseKey = Registry.LocalMachine.OpenSubKey(licenseKeyPath,
                       RegistryKeyPermissionCheck.Default,
                       RegistryRights.QueryValues))
            {
                if (licenseKey == null)
                {
                    _logger.LogWarning("Не удалось обнаружить ключ реестра для определения кода лицензии Крипто-Про!");
                    return 0;
                }
                return Convert.ToInt32(licenseKey.GetValue("LicErrorLevel"));
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e,
                             "Во время получения уровня лицензии Крипто-Про произошла ошибка!");
            return 0;
        }
    }

    public void SetCurrentLicenseErrorLevel(int licErrorLevel)
    {
        // Only levels 0 through 7 are accepted.
        if (licErrorLevel < 0 || licErrorLevel > 7)
        {
            throw new ArgumentException("Передан неизвестный уровень лицензии");
        }

        var licenseKeyPath = GetLicenseKeyPath();
        // The value is written as REG_DWORD through the elevated helper. A denied or cancelled
        // elevation surfaces as UnauthorizedAccessException; the helper's bool result is not
        // passed on.
        this.SetRegistryValueByProc(licenseKeyPath, "LicErrorLevel", licErrorLevel.ToString(),
            "REG_DWORD");
    }

    public bool IsCryptoExist()
    {
        // Besides answering, this fills the installation cache that the other members rely on.
        return this.TryGetRegistryInfo();
    }

    /// <summary>
    /// Returns every value under the token's PNP Cryptoki\Default key as a string, or null when the
    /// key is absent. An unsupported TokenType throws NotImplementedException before the registry
    /// is touched. ToString renders a DWORD as its decimal text and a multi-string value as
    /// "System.String[]".
    /// </summary>
    public Dictionary<string, string> GetLibStatus(TokenType tokenLib)
    {
        string path = GetTokenRegistryPath(tokenLib);
        
        using var regkey = Registry.LocalMachine.OpenSubKey(path, RegistryKeyPermissionCheck.Default, RegistryRights.QueryValues);
        if (regkey == null)
        {
            return null;
        }

        Dictionary<string, string> statusParams = new Dictionary<string, string>();
        foreach (var valueName in regkey.GetValueNames())
        {
            statusParams.Add(valueName, regkey.GetValue(valueName).ToString());
        }

        return statusParams;
    }

    public Dictionary<string, string> SetLibStatus(TokenType tokenLib, Dictionary<string, string> statusParams)
    {
        string path = GetTokenRegistryPath(tokenLib);
        string errorMessages = string.Empty;
        // Every value must be an existing file path. All invalid entries are gathered into one
        // ArgumentException, one line each, before any write, so a single bad path blocks the
        // whole batch.
        foreach (var statusParam in statusParams)
        {
            if (!File.Exists(statusParam.Value))
            {
                errorMessages += "Для параметра " + statusParam.Key + " указан не валидный путь " + statusParam.Value +
                                 Environment.NewLine;
            }
        }

        if (!string.IsNullOrEmpty(errorMessages))
        {
            throw new ArgumentException(errorMessages.TrimEnd());
        }

        // The key is opened for querying only, because the changes go through elevated reg.exe.
        // When the key is missing, the method returns null with no writes.
        using var regkey = Registry.LocalMachine.OpenSubKey(path,
            RegistryKeyPermissionCheck.Default,
            RegistryRights.QueryValues);

        if (regkey == null)
        {
            return null;
        }

        var valueNames = regkey.GetValueNames();
        foreach (var statusParam in statusParams)
        {
            // Names are compared ordinally while registry names ignore case, so a name differing
            // only in case takes the add branch. Both branches perform the same REG_SZ write and
            // differ only in the log line. Unchanged values are skipped, which avoids an elevation
            // prompt for them.
            if (valueNames.Any(key => key == statusParam.Key))
            {
                if (regkey.GetValue(statusParam.Key).ToString() == statusParam.Value)
                {
                    _logger.LogInformation($"Значение параметра {statusParam.Key} не нуждается в обновлении");
                    continue;
                }

                _logger.LogInformation($"Обновляем параметр {statusParam.Key}.");
                SetRegistryValueByProc(path, statusParam.Key, statusParam.Value, "REG_SZ");
            }
            else
            {
                _logger.LogInformation($"Параметр {statusParam.Key} отсутствует в пути. Добавляем новый.");
                SetRegistryValueByProc(path, statusParam.Key, statusParam.Value, "REG_SZ");
            }
        }

        // Returns the input dictionary as passed, not a fresh read. A false result from an
        // individual write is not reported.
        return statusParams;
    }

    #region ',private методы

    /// <summary>
    /// For example, 5.0.12800 and 5.0.13000 give ...\Cryptography\CurrentVersion\Parameters, while
    /// 4.0.9963 gives ...\Settings\KeyDevices. On a 64-bit OS "\WOW6432Node" is inserted after
    /// SOFTWARE. Throws when the version is null or not parseable by System.Version.
    /// </summary>
    private string GetLicenseKeyPath()
    {
        var cspVersion = new Version(GetCspVersion());
        var controlVersion = new Version(ControlCspVersion);
        var part = Environment.Is64BitOperatingSystem ? "\\WOW6432Node" : string.Empty;
        if (cspVersion >= controlVersion)
        {
            return @"SOFTWARE" + part + @"\Crypto Pro\Cryptography\CurrentVersion\Parameters";
        }

        return @"SOFTWARE" + part + @"\Crypto Pro\Settings\KeyDevices";
    }
    
    private string GetTokenRegistryPath(TokenType tokenLib)
    {         
        string pathTemplate;
        if (Environment.Is64BitOperatingSystem)
        {
            pathTemplate = @"SOFTWARE\WOW6432Node\Crypto Pro\Cryptography\CurrentVersion\KeyDevices\{0}\PNP Cryptoki\Default";
        }
        else
        {
            pathTemplate = @"SOFTWARE\Crypto Pro\Cryptography\CurrentVersion\KeyDevices\{0}\PNP Cryptoki\Default";
        }

        string path;
        // Each supported token type fills its own library folder name into the KeyDevices
        // template. Any other value throws.
        switch (tokenLib)
        {
            case TokenType.VipNet_ruTOKEN:
                {
                    path = string.Format(pathTemplate, "Cryptoki_Rutoken");
                    break;
                }
            case TokenType.JaCarta:
                {
                    path = string.Format(pathTemplate, "Cryptoki_JaCarta");
                    break;
                }
            default:
                {
                    throw new NotImplementedException("Не поддерживаемый токен");
                }
        }
        return path;
    }
    
    /// <summary>
    /// Writes one HKLM value through elevated "reg add" with /f. The key path is wrapped in quotes
    /// here, while the value name and data go through QuoteArgument. Returns false when the process
    /// did not finish or exited with a code other than 0 or 1.
    /// </summary>
    private bool SetRegistryValueByProc(string registryPath, string key, string value, string regType)
    {
        try
        {
            var result =
                _processRunner.RunProcess(
                                          new ProcessRunArgs()
                                          {
                                              Name = "reg.exe",
                                              Arguments = "add \"HKEY_LOCAL_MACHINE\\" + registryPath + "\" /v " + QuoteArgument(key) + " /t " + regType + " /d " + QuoteArgument(value) + " /f",
                                              RunAsAdmin = true,
                                          });

            if (!result.IsProcessEndWork)
            {
                _logger.LogWarning("Не удалось запустить процесс добавление ключа в реестр!");
                return false;
            }

            if (result.ExitCode != 0)
            {
                _logger.LogError($"Во время установки ключа в реестре произошла ошибка {result.ExitCode} {result.ErrorOutput}");
                // Exit code 1 is treated as missing rights and raised as
                // UnauthorizedAccessException, so callers get the same exception as for a refused
                // elevation.
                if (result.ExitCode == 1)
                {
                    _logger.LogError("Код выхода = 1 - считаем что дело в uac настройках юзера! Покажем ошибку доступа");
                    throw new UnauthorizedAccessException();
                }
                return false;
            }

            return true;
        }
        catch (Win32Exception e)
        {
            // Win32 code 5 (access denied) and 1223 (cancelled) become
            // UnauthorizedAccessException. Other Win32 errors are rethrown unchanged.
            if (e.NativeErrorCode == 5
                || e.NativeErrorCode == 1223)
            {
                _logger.LogError("Не предоставлены права администратора для добавления ключа в реестр.");
                throw new UnauthorizedAccessException();
            }

            throw;
            //реальный кейс когда пользователь не дал подтверждения на выполнение команды
            //win32 exception value 1223	
            //Действие было отменено пользователем	
            //The requested operation was canceled by the user.
        }
    }

    /// <summary>
    /// Получает дату окончания действия лицензии по переданной версии
    /// </summary>
    /// <param name="majorVersion"></param>
    /// <param name="minorVersion"></param>
    /// <returns></returns>
    private DateTime? GetExpireDate(string majorVersion, string minorVersion)
    {
        // The CLSID comes from GetCpCspClsId, which throws when none of the license names resolve.
        // The object is then created and its GetExpireDate member is called by late binding with
        // the product code for the version.
        var typeFromClsid = Type.GetTypeFromCLSID(this.GetCpCspClsId(), true);
        if (typeFromClsid == null)
        {
            _logger.LogWarning("Не удалось получить тип объекта описания версии Крипто-Про!");
            return null;
        }

        object clsObject = Activator.CreateInstance(typeFromClsid);

        var productCodeByVersion =
            CpCspProductCodes.GetProductCodeByVersion($"{majorVersion}.{minorVersion}");

        object[] parameters = {productCodeByVersion};
        // The COM result is unboxed straight to DateTime. A missing member or another return type
        // throws here, and the public callers catch that and return null.
        var res = (DateTime) typeFromClsid.InvokeMember("GetExpireDate",
                                                        BindingFlags.InvokeMethod,
                                                        null,
                                                        clsObject,
                                                        parameters);


        _logger.LogTrace($"Результат проверки лицензии Крипто-Про [{res}]");
        return res;
    }

    /// <summary>
    /// Получает classID для описания COM-обекта
    /// </summary>
    /// <returns></returns>
    private Guid GetCpCspClsId()
    {
        // num stays -1 when the name list is empty, so the exception message then shows -1 rather
        // than a real HRESULT.
        int num = -1;
        foreach (var license in CpCspLicenseNames.GetLicenseNames())
        {
            num = CheckCspLicenseAdapter.CLSIDFromString(
                                                         license, out
                                                         var castLic);
            // CLSIDFromString returns 0 (S_OK) on success. The first name that resolves wins, so
            // the order of GetLicenseNames decides the class.
            if (num == 0)
            {
                return castLic;
            }
        }

        throw new Exception($"Не удалось найти CPCSPLicense. HRESULT exception code [{num}]");
    }

    /// <summary>
    /// Only a found result is kept, because a null from the probe is written back into the field.
    /// While the provider is absent, every call repeats the full product-code probe, and an
    /// installation made later is picked up.
    /// </summary>
    private bool TryGetRegistryInfo()
    {
        //Кэшируем.
        if (_foundCspInfo != null)
        {
            return true;
        }

        var newValue = TryGetCspRegistryData();
        this._foundCspInfo = newValue;
        return _foundCspInfo != null;
    }

    /// <summary>
    /// Probes each known installer product code in order and returns the first hit. An exception
    /// from any probe, such as an empty code, stops the loop; it is logged and yields null.
    /// </summary>
    private CspRegistryData TryGetCspRegistryData()
    {
        try
        {
            foreach (var product in CspInstallProductCode.ProductCode)
            {
                var cspInfo = GetCspRegistryData(product);
                if (cspInfo != null)
                {
                    return cspInfo;
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при получении информации о крипто про из реестра");
        }

        return null;
    }

    /// <summary>
    /// Looks under the Windows Installer data for S-1-5-18, the LocalSystem SID, in the 64-bit view
    /// on a 64-bit OS. Returns null when the key, DisplayVersion or a parsable version is missing.
    /// RegistryEntryLocation keeps the subkey path without the hive, and activation and the
    /// ProductID reads use it later.
    /// </summary>
    private CspRegistryData GetCspRegistryData(string productCode)
    {
        if (string.IsNullOrWhiteSpace(productCode))
        {
            throw new ArgumentException("Не указан код продукта для проверки");
        }

        using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                  Environment.Is64BitOperatingSystem
                                                      ? RegistryView.Registry64
                                                      : RegistryView.Registry32))
        {
            var subKey =
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" +
                productCode +
                @"\InstallProperties";
            using (var cspInfoKey = hklm.OpenSubKey(subKey))
            {
                if (cspInfoKey is null)
                {
                    _logger.LogInformation(
                                           $"Не удалось получить информацию о КриптоПро по ключу [{productCode}]");
                    return null;
                }

                // A DisplayVersion of another type makes this cast throw. The exception reaches
                // TryGetCspRegistryData and ends the probe.
                var versionValue = (string) cspInfoKey.GetValue("DisplayVersion");
                if (string.IsNullOrEmpty(versionValue))
                {
                    _logger.LogWarning(
                                       $"Не удалось получить информацию о версии из реестра по пути [{subKey + @"\DisplayVersion"}]");
                    return null;
                }

                var versionInfo = VersionInfo.Convert(versionValue);
                if (versionInfo is null)
                {
                    _logger.LogWarning(
                                       $"Не удалось распарсить информацию о версии из [{versionValue}]");
                    return null;
                }

                return new CspRegistryData()
                       {
                           Version = versionValue,
                           DateOfInstall = GetInstallDateFromRegistry(cspInfoKey),
                           VersionInfo = versionInfo,
                           RegistryEntryLocation = subKey,
                           CSPCode = productCode
                       };
            }
        }
    }

    /// <summary>
    /// Получает дату установки из реестра,
    /// а если её там нет - по дате создания каталога установки
    /// </summary>
    /// <param name="cspInfoKey"></param>
    /// <returns></returns>
    private DateTime? GetInstallDateFromRegistry(RegistryKey cspInfoKey)
    {
        var installDateValue = (string) cspInfoKey.GetValue("InstallDate");
        // InstallDate must be an eight-digit year-month-day string. A null or differently
        // formatted value fails TryParseExact and falls through to the install directory's
        // creation time.
        if (DateTime.TryParseExact(installDateValue, "yyyyMMdd", CultureInfo.InvariantCulture,
                                   DateTimeStyles.None, out var installDate))
        {
            return installDate;
        }

        //пробуем 
        try
        {
            var libLocation = (string) cspInfoKey.GetValue("InstallLocation");
            // Directory.Exists returns false for null, so a missing InstallLocation gives null
            // without an exception.
            if (Directory.Exists(libLocation))
            {
                return Directory.GetCreationTime(libLocation);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Не удалось определить дату установки по директории. " +
                                "Дата установки в реестре при этом [" +
                                installDateValue + "]");
        }

        return null;
    }

    /// <summary>
    /// Opens the subkey with full control, or creates it when absent. Either way the caller gets a
    /// writable handle that it must dispose.
    /// </summary>
    private RegistryKey CheckExistKey(RegistryKey parent, string key)
    {
        var item = parent.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree,
                                     RegistryRights.FullControl);
        if (item == null)
        {
            _logger.LogInformation("Нет куста " + key + "  - создадим его");
            item = parent.CreateSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (item == null)
            {
                throw new Exception("Создать куст " + key + " не удалось");
            }
        }

        return item;
    }


    /// <summary>
    /// Runs "reg query" through cmd.exe so that its output can be redirected into a temp file. The
    /// file is read back and deleted in finally, whether the query succeeds or not.
    /// </summary>
    private string GetLicenseByRegExe()
    {
        var reg = Environment.Is64BitOperatingSystem ? " /reg:64" : "";

        var licenseKeyCmd = @"reg.exe query HKEY_LOCAL_MACHINE\" + _foundCspInfo.RegistryEntryLocation +
                            " /v ProductID " + reg;
        _logger.LogInformation(licenseKeyCmd);

        var outputFile = Path.GetTempFileName();
        try
        {
            var res =
                _processRunner.RunProcess(
                                          new ProcessRunArgs()
                                          {
                                              Arguments = $"/c \"{licenseKeyCmd} >{QuoteArgument(outputFile)}\"",
                                              RunAsAdmin = true,
                                              Name = "cmd.exe"
                                          });

            if (res.ExitCode != 0)
            {
                throw new Exception(
                                    $"Не удалось получить ключ активации кп из реестра! Код выхода [{res.ExitCode}]");
            }

            var outputText = File.ReadAllText(outputFile).Trim();
            _logger.LogTrace(
                             $"Получили инфу из реестра, парсим ее [{outputText}]");

            // After Trim, the first line is the key path and the second is "    ProductID
            // REG_SZ    <data>". Splitting on four spaces gives "", name, type and data, so index
            // 3 holds the data. Output with fewer than two lines makes the [1] index throw.
            var output = outputText
                        .Split(new string[] {"\r\n"}, StringSplitOptions.None)[1]
                        .Split(new string[] {"    "}, StringSplitOptions.None);

            if (output.Length < 4)
            {
                _logger.LogWarning("Считаем что данных нет!");
                return null;
            }

            return output[3].Trim();
        }
        catch (Win32Exception e)
        {
            _logger.LogError(e, $"Не удалось [{e.NativeErrorCode}]");
            //Win32Exception ( Действие было отменено пользователем
            //The requested operation was canceled by the user')' - (1223)	
            if (e.NativeErrorCode == 1223)
            {
                _logger.LogWarning("Действие отменено пользователем!");
                // Cancellation becomes UnauthorizedAccessException so that callers treat it as a
                // rights error. Other Win32 errors are rethrown; the finally still removes the
                // temp file.
                throw new UnauthorizedAccessException();
            }

            throw;
        }
        finally
        {
            File.Delete(outputFile);
        }
    }

    /// <summary>
    /// Reads ProductID from the cached installer key in the same view GetCspRegistryData used. An
    /// unopenable key throws, and an access exception there makes GetCurrentLicense fall back to
    /// reg.exe. The string cast throws when ProductID is not a string.
    /// </summary>
    private string GetLicenseByLangProvider()
    {
        using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                                  Environment.Is64BitOperatingSystem
                                                      ? RegistryView.Registry64
                                                      : RegistryView.Registry32))
        {
            using (var leek = hklm.OpenSubKey(_foundCspInfo.RegistryEntryLocation,
                                              RegistryRights.ReadKey |
                                              RegistryRights.QueryValues))
            {
                if (leek == null)
                {
                    throw new Exception("Не удалось открыть реестр для чтения по пути [" +
                                        _foundCspInfo.RegistryEntryLocation + "]");
                }

                var value = leek.GetValue("ProductID");
                if (value == null)
                {
                    return null;
                }

                return (string) value;
            }
        }
    }

    /// <summary>
    /// Wraps a value in double quotes for a command line. Embedded quotes are removed, and trailing
    /// backslashes are doubled so the closing quote is not escaped. For example, C:\Temp\ has one
    /// trailing backslash, so one more is appended, giving "C:\Temp\\"; null becomes "".
    /// </summary>
    private static string QuoteArgument(string value)
    {
        var text = (value ?? string.Empty).Replace("\"", string.Empty);
        text += new string('\\', text.Length - text.TrimEnd('\\').Length);
        return "\"" + text + "\"";
    }

    #endregion
}
