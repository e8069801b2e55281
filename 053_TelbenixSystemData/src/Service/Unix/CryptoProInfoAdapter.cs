/*
 * Queries and configures an installed CryptoPro CSP on Linux by running its cpconfig, csptest and
 * csptestf tools through IProcessRunner and reading their exit codes and text output. Several
 * query methods first call IsCryptoExist and return null when the folder is absent. They catch
 * failures, log them and return null rather than throw. GetLicenseInfo builds on IsLicenseValid
 * and then runs the same license view command again to parse the term. Activation runs through
 * pkexec so the tool gets elevated rights, and the license key itself comes from the injected
 * _ixdeTro service, not from the tools.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Enums;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Models;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.InternalAbstractions.Models;
using Telbenix.SystemData.Support;
using IxdeTro.Interface.Base;

namespace Telbenix.SystemData.Service.Unix;

public class CryptoProInfoAdapter : ICryptoProInfoAdapter, ITokenLibHandler
{
    /// <summary>
    /// The provider's folder: the setting SystemData:CryptoProDir, else /opt/cprocsp.
    /// </summary>
    private readonly string BaseCryptoDir;

    /// <summary>
    /// Утилита для работы с параметрами Крипто-Про
    /// </summary>
    private string CpConfigPath => $"{BaseCryptoDir}/sbin/amd64/cpconfig";

    /// <summary>
    /// Утилита для работы функциями Крипто-Про
    /// </summary>
    private string CspTestPath => $"{BaseCryptoDir}/bin/amd64/csptest";

    /// <summary>
    /// Утилита для получения детальной информации о Крипто-Про
    /// </summary>
    private string CspTestFPath => $"{BaseCryptoDir}/bin/amd64/csptestf";

    private readonly ILogger<CryptoProInfoAdapter> _logger;
    private readonly IxdeTro.Interface.Base.IIxdeTro _ixdeTro;
    private readonly IProcessRunner _processRunner;

    public CryptoProInfoAdapter(
        ILogger<CryptoProInfoAdapter> logger,
        IxdeTro.Interface.Base.IIxdeTro ixdeTro,
        IServiceProvider serviceProvider)
    {
        _logger = logger;
        _ixdeTro = ixdeTro;
        // GetRequiredService throws when no IProcessRunner is registered, so the adapter can't be
        // constructed without one.
        _processRunner = serviceProvider.GetRequiredService<IProcessRunner>();
        BaseCryptoDir = serviceProvider.GetService<IConfiguration>()?["SystemData:CryptoProDir"] ?? "/opt/cprocsp";
    }

    /// <summary>
    /// Maps the exit code of cpconfig --license -view: 0 gives true and 3 gives false. Any other
    /// code, a missing folder or a thrown exception gives null, so null means the state could not
    /// be determined.
    /// </summary>
    public bool? IsLicenseValid()
    {
        if (!IsCryptoExist())
            return null;
        try
        {
            var info = _processRunner.RunBashCommand($"{CpConfigPath} --license -view");

            if (info.ExitCode == 0) return true;

            if (info.ExitCode == 3)
                return false;

            _logger.LogTrace("Код выхода метода проверки лицензии [" + info.ExitCode + "]");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при проверке на наличие лицензии Крипто-Про!");
        }

        return null;
    }

    /// <summary>
    /// Tries three sources in order and returns the first that yields a value: stat's birth time
    /// (%w), then its last status change time (%z), then .NET's creation time for csptest. Only an
    /// exception or a missing folder yields null.
    /// </summary>
    public DateTime? InstallCryptoDate()
    {
        if (!IsCryptoExist())
            return null;
        try
        {
            var res = TryGetDateByDiffParams("w");
            if (res.HasValue)
            {
                return res;
            }

            res = TryGetDateByDiffParams("z");
            if (res.HasValue)
            {
                return res;
            }

            var fromNetDate = File.GetCreationTime(CspTestPath);

            _logger.LogWarning($"Дату установки КП возьмем от net {fromNetDate}");
            return fromNetDate;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Ошибка при проверке даты установки КриптоПро [{CspTestPath}]");
        }

        return null;
    }

    /// <summary>
    /// Runs GNU stat with the given format letter on csptest and parses the text with
    /// DateTime.TryParse. A nonzero exit, or text that won't parse such as the "-" stat prints for
    /// an unknown birth time, returns null so the caller moves on to the next source.
    /// </summary>
    private DateTime? TryGetDateByDiffParams(string arg)
    {
        var args = $"stat -c '%{arg}' {CspTestPath}";
        var outputKit = _processRunner.RunBashCommand(args);
        if (outputKit.ExitCode != 0)
        {
            return null;
        }

        if (!DateTime.TryParse(outputKit.Output, out var resultDate))
        {
            return null;
        }

        return resultDate;
    }

    /// <summary>
    /// Overload for the interface signature; both arguments are ignored.
    /// </summary>
    public bool? IsLicenseValid(string _, string __) => IsLicenseValid();

    /// <summary>
    /// Null means unknown: a missing folder, an unfinished process, a nonzero exit or an exception.
    /// True needs both "rndm name" and "rndm level" in the output, matched case-insensitively
    /// through ToLower. Any other output gives false.
    /// </summary>
    public bool? CheckRgnStatus()
    {
        if (!IsCryptoExist())
            return null;

        try
        {
            var info = _processRunner.RunProcess(new ProcessRunArgs
            {
                Name = CpConfigPath,
                Arguments = $"-hardware rndm -view",
            });

            if (!info.IsProcessEndWork || info.ExitCode != 0)
                return null;

            var result = info.Output;
            // апаратный ДСЧ:
            // RNDM name: GostRandom
            // RNDM level: Secure

            // программный ДСЧ:
            // There are no available hardware randoms

            if (result.ToLower().Contains("rndm name") && result.ToLower().Contains("rndm level"))
                return true;

            // Newlines become tabs so the whole tool output stays on one log line.
            _logger.LogWarning("Предположительно нет в наличии ДСЧ! " +
                               "Полученное сообщение: " + result.Replace("\n", "\t"));

            return false;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при проверке на наличие ДСЧ!");
            return null;
        }
    }

    /// <summary>
    /// No IsCryptoExist check here; a missing tool shows up as a nonzero exit or an exception, and
    /// both end in null.
    /// </summary>
    public string GetCspVersion()
    {
        try
        {
            var output = _processRunner.RunBashCommand(CspTestFPath + " -enum -info");
            if (output.ExitCode != 0)
            {
                _logger.LogWarning($"Не удастся проверить версию КриптоПро так как код выхода команды отличен от нуля" +
                                   $" и равен [{output.ExitCode}]");
                return null;
            }

            _logger.LogInformation("Код выхода метода проверки версии КриптоПро [" + output.ExitCode + "]");


            // A tag at index 0 is treated the same as no tag, because the check is <= 0.
            var verStart = output.Output.IndexOf("Ver:", StringComparison.InvariantCultureIgnoreCase);
            if (verStart <= 0)
            {
                _logger.LogWarning("Не удастся проверить версию КриптоПро так как выходная строка не " +
                                   "содержит тега на который планировалось опираться " +
                                   Environment.NewLine + "[" + output.Output + "]");

                return null;
            }

            // переходим на шаг дальше тега версии:
            verStart += "Ver:".Length;

            var verPart = output.Output.Substring(verStart);

            // Example: output "...Ver:5.0.12000 OS..." leaves "5.0.12000 OS..." after the tag, and
            // the first space cuts the version to "5.0.12000". A space right after the tag gives
            // index 0, and no space at all gives -1; both return null.
            var verEnd = verPart.IndexOf(" ", StringComparison.InvariantCultureIgnoreCase);
            if (verEnd <= 0)
            {
                _logger.LogWarning("Не удастся проверить версию КриптоПро так как выходная строка не " +
                                   "содержит пробела после тега на который планировалось опираться " +
                                   Environment.NewLine + "[" + output.Output + "]");

                return null;
            }

            var version = verPart.Substring(0, verEnd);

            return version;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при проверке версии Крипто-Про!");
        }

        return null;
    }

    /// <summary>
    /// Both arguments are ignored. IsLicenseValid runs first, so an unknown state (null) is
    /// reported the same way as an invalid license: IsActive false and nothing more.
    /// </summary>
    public LicenseInformation GetLicenseInfo(string _, string __)
    {
        // проверим наличие валидной лицензии:
        var isValid = IsLicenseValid();

        if (isValid == null || isValid.Value == false)
        {
            _logger.LogWarning("Лицензия не валидна! Смысла смотреть ее срок нет");
            return new LicenseInformation()
            {
                IsActive = false,
            };
        }

        // Есть два варианта подстроки с информацией о сроке окончания лицензий:
        // Lic expires: - бессрочная лицензия
        // Lic days left: 53; expires: - подписка.
        // при этом у бессрочной лицензии присутствует подстрока Permanent

        var outKit = _processRunner.RunBashCommand($"{CpConfigPath} --license -view");
        // The license view command runs a second time here outside any try block, so exceptions
        // from this point on reach the caller. The output is lowercased so the tags match
        // regardless of case.
        var output = outKit.Output;

        var lowerOut = output.ToLower();

        const string isPermanentStr = "license";
        const string permanentStr = "permanent";
        // The license counts as perpetual when the lowercased output contains both "license" and
        // "permanent". This check runs before any expiry parsing.
        if (lowerOut.Contains(isPermanentStr) && lowerOut.Contains(permanentStr))
        {
            _logger.LogInformation("Установили что лицензия бессрочная!");
            return new LicenseInformation()
            {
                IsActive = true,
                IsPerpetual = true,
            };
        }

        var isNextStr = "expires:";

        /*
         * Lic days left: 5305; expires: 212317.00:59:59.000
         * Lic days left: -436; expires: 11.11.2021 02:59:59.999
         */
        var expTimeIndx = lowerOut.IndexOf(isNextStr, StringComparison.InvariantCultureIgnoreCase);
        // Without the "expires:" tag the license is still reported active, only with no expiry
        // time.
        if (expTimeIndx < 0)
        {
            _logger.LogWarning("Не удалось определить дату истечения лицензии Крипто Про. " +
                      "Входная строка не содержит искомую подстроку.");
            _logger.LogInformation(lowerOut);
            return new LicenseInformation()
            {
                IsActive = true,
            };
        }

        var tmpStr = lowerOut.Substring(expTimeIndx + isNextStr.Length).Trim();

        // Reads the first non-blank space-separated token after the tag as a whole number of days.
        // Example: a token of "5" gives today's local midnight plus 5 days minus one millisecond,
        // that is 23:59:59.999 on the fourth day after today. A negative number gives a time in
        // the past.
        if (int.TryParse(tmpStr.Split(' ').First(entry => !string.IsNullOrWhiteSpace(entry)), out var days))
        {
            _logger.LogInformation($"До окончания лицензии осталось [{days}] дня");
            var dt = DateTime.Now;
            dt = dt.Date.AddDays(days);

            return new LicenseInformation()
            {
                IsActive = true,
                ExpTime = dt.AddMilliseconds(-1),
            };
        }

        // A token that is not an integer, such as a date, still yields an active license with no
        // expiry.
        _logger.LogWarning("Не удалось определить дату истечения лицензии Крипто Про." +
                  " Не удалось распарсить количество оставшихся дней.");
        _logger.LogInformation(tmpStr);

        return new LicenseInformation()
        {
            IsActive = true,
        };
    }

    /// <summary>
    /// Delegates to the two-argument overload, whose arguments are unused.
    /// </summary>
    public LicenseInformation GetLicenseInfo() => GetLicenseInfo(null, null);

    #region Methods with use run as root !

    /// <summary>
    /// Returns true on exit code 0 and false on 126 or when the serial fails the character check.
    /// It returns null when the folder is missing or pkexec ends with any other code.
    /// </summary>
    public bool? ActivateCryptoPro(string serial)
    {
        if (!IsCryptoExist())
            return null;

        // A non-empty serial may contain only ASCII letters, digits and hyphens, so it stays one
        // plain token in the argument string. A null or empty serial skips the check and runs -set
        // with no value.
        if (!string.IsNullOrEmpty(serial) && !Regex.IsMatch(serial, "^[A-Za-z0-9-]+$"))
        {
            _logger.LogError("Серийный номер содержит недопустимые символы");
            return false;
        }

        // pkexec runs cpconfig with elevated rights, so the system may show an authentication
        // prompt.
        var info = _processRunner.RunProcess(
            new ProcessRunArgs
            {
                Name = "pkexec",
                Arguments = $"{CpConfigPath} --license -set {serial}",
                WaitUntilEndNoTime = true,
            });

        _logger.LogTrace("Код выхода метода активации Крипто Про [" + info.ExitCode + "]");

        if (info.ExitCode == 0)
            return true;

        // This error is logged for every nonzero exit, including the cancelled prompt handled just
        // below.
        _logger.LogError("Ошибка при активации КП [" + info.ErrorOutput + "]");

        // 126 - Dialog dismissed by user
        if (info.ExitCode == 126)
        {
            _logger.LogWarning("Действие отменено пользователем");
            return false;
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Constant result with no side effects; no tool is run.
    /// </summary>
    public CryptoProInstallStatusOfPasswordSave SetPasswordSaveAlways()
    {
        // в Linux все всегда сохраняется.
        return CryptoProInstallStatusOfPasswordSave.AlwaysSave;
    }

    public string GetProductIdentificatorOfCurrentVersion()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Asks _ixdeTro to validate a license for CspType.Unknown and returns its key. Unlike the
    /// other queries here, a null result or an empty key throws UnauthorizedAccessException instead
    /// of returning null.
    /// </summary>
    public string GetCurrentLicense()
    {
        var validationResult = _ixdeTro.ValidateLicense(IxdeTro.Interface.Enums.CspType.Unknown);
        if (String.IsNullOrEmpty(validationResult?.Key))
            throw new UnauthorizedAccessException("Не удалось получить текущий ключ лицензии!");
        return validationResult.Key;
    }

    /// <summary>
    /// Each (char)92 is a backslash, so the ini path is \local\KeyDevices\LicErrorLevel. Any
    /// failure returns 0, which callers can't tell apart from a stored level of 0.
    /// </summary>
    public int GetCurrentLicenseErrorLevel()
    {
        var argsStr = $"-ini '{(char)92}local{(char)92}KeyDevices{(char)92}LicErrorLevel' -view";
        var res = RunProcess(argsStr);
        if (!res.isSuccess)
        {
            return 0;
        }

        return res.level;
    }

    public void SetCurrentLicenseErrorLevel(int licErrorLevel)
    {
        // Only levels 0 to 7 inclusive are accepted; other values throw before any process starts.
        if (licErrorLevel < 0 || licErrorLevel > 7)
            throw new ArgumentException("Передан неизвестный уровень лицензии");

        // Adds the value as a long under \local\KeyDevices. A nonzero exit is only logged, so
        // callers get no sign of failure.
        var argsStr = $"-ini '{(char)92}local{(char)92}KeyDevices' -add long LicErrorLevel {licErrorLevel}";
        var res = _processRunner.RunBashCommand($"{CpConfigPath} {argsStr}");
        if(res.ExitCode != 0)
        {
            _logger.LogError($"Возникла ошибка при вызове процесса {argsStr}:{Environment.NewLine}{res.ErrorOutput}");
        }
    }

    /// <summary>
    /// Checks only that the base folder exists, not that each tool is present; the other methods
    /// use it as their gate.
    /// </summary>
    public bool IsCryptoExist()
    {
        return Directory.Exists(BaseCryptoDir);
    }

    public Dictionary<string,string> GetLibStatus(IxdeTro.Interface.Base.TokenType tokenLib)
    {
        throw new NotImplementedException();
    }

    public Dictionary<string, string> SetLibStatus(IxdeTro.Interface.Base.TokenType tokenLib, Dictionary<string,string> statusParams)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Runs cpconfig with the given arguments and parses the whole output as an int. Int32.TryParse
    /// with default styles accepts surrounding whitespace, so a trailing newline still parses. Any
    /// other text, or a nonzero exit, gives (false, 0).
    /// </summary>
    private (bool isSuccess, int level) RunProcess(string execParams)
    {
        var res = _processRunner.RunBashCommand($"{CpConfigPath} {execParams}");
        if (res.ExitCode != 0)
        {
            _logger.LogError($"Возникла ошибка при вызове процесса {execParams}:{Environment.NewLine}{res.ErrorOutput}");
            return (false, 0);
        }

        if(!Int32.TryParse(res.Output, out var readedInt))
        {
            _logger.LogError($"Получен некорректный ответ при вызове процесса {execParams}:{Environment.NewLine}{res.Output}");
            return (false, 0);
        }

        return (true, readedInt);
    }
}
