/*
 * Installs, removes and cleans the crypto provider on Windows by running msiexec or a downloaded
 * cleaner executable, and checks a serial number through a downloaded native library. Install and
 * uninstall both pass msiexec a temp log file, copy that log into the agent's log directory under
 * CpOperateLog, and delete the temp file in a finally block. Installation builds its argument
 * string in BuildCryptoProInstallationArgs, runs it through StartMsiExecProcess and turns failing
 * exit codes into exceptions. Removal instead maps exit codes to a CryptoProviderDeleteResult
 * through TranslateCryptoProviderDeleteResult. Library status reads and writes are handed to the
 * info adapter only after it reports the provider present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Helpers.Interfaces;
using Helpers.ProcessSup;

using Microsoft.Extensions.Logging;

using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;

using TA.Constants;
using TA.Domain.Enums.Crypto;
using TA.Services.Interfaces.LoggingProvider;
using TA.SW.Abstractions.Enums.Crypto;
using TA.SW.Abstractions.Exceptions.Crypto;
using TA.SW.Abstractions.Exceptions.Software;
using TA.SW.Abstractions.Models.Software.Crypto;
using TA.SW.Abstractions.Services.Common;

using IxdeTro.Interface.Base;

namespace TA.SW.Services.Impls.Software.Crypto;

/// <summary>
/// Windows implementation of the base crypto service; Logger, FileSystemAssistant,
/// CryptoProInfoAdapter, CreateTempFolder and DownloadFile used below come from the base class,
/// which receives the constructor's other dependencies.
/// </summary>
public class WindowsCryptoService : BaseCryptoService
{
    /// <summary>
    /// Used only to find the agent's current log directory when installer logs are copied out of
    /// the temp folder.
    /// </summary>
    private readonly IAgentLogProvider _agentLogProvider;

    public WindowsCryptoService(
        ILogger<WindowsCryptoService> logger,
        IIxdeTro ixdeTro,
        IFileDownloader fileDownloader,
        IFileSystemAssistant fileSystemAssistant,
        ICryptoProInfoAdapter cryptoProInfoAdapter,
        IDataCollector dataCollector,
        IAgentLogProvider agentLogProvider)
        : base(logger, ixdeTro, fileDownloader, fileSystemAssistant, cryptoProInfoAdapter, dataCollector)
    {
        _agentLogProvider = agentLogProvider;
    }

    /// <summary>
    /// Returns Success only for msiexec exit codes 0 or 3010; every other outcome throws, so
    /// callers never see a failed result value. The order of exit-code checks decides which
    /// exception wins and whether the log is copied first.
    /// </summary>
    public override CryptoProviderInstallationResult InstallCryptoPro(string installerPath, CryptoProviderSetupDescription setupDescription)
    {
        if (string.IsNullOrWhiteSpace(installerPath))
        {
            throw new ArgumentException(nameof(installerPath));
        }

        if (setupDescription is null)
        {
            throw new ArgumentNullException(nameof(setupDescription));
        }

        if (!File.Exists(installerPath))
        {
            throw new DownloadException("Не найден скачанный файл!");
        }

        // GetTempFileName creates an empty file up front, so the finally block below always has a
        // real path to delete, even when the extension check throws.
        var tempLogFilePath = Path.GetTempFileName();
        try
        {
            // The comparison is case-sensitive, so a path ending in ".MSI" is rejected; it sits
            // inside the try so the temp log file is still removed.
            if (!installerPath.EndsWith(".msi"))
            {
                throw new ArgumentException("Установщик должен иметь расширение [.msi]", nameof(installerPath));
            }

            var msiArgs = BuildCryptoProInstallationArgs(installerPath, setupDescription, tempLogFilePath);
            var exitCode = StartMsiExecProcess(msiArgs);

            // 1223 is the Windows "operation cancelled" code; StartMsiExecProcess also returns it
            // when starting the process fails with that native code. It throws before the log is
            // copied.
            if (exitCode == 1223)
            {
                Logger.LogInformation("Получен код 1223, возвращаем ответ, что недостаточно прав для запуска инсталлера.");
                throw new UnauthorizedAccessException();
            }

            Logger.LogInformation($"Завершен процесс установки. Код возврата: {exitCode}");

            // 1603 is the generic Windows Installer failure. Only when a license was supplied is
            // the log scanned for a rejected key; that path copies the log itself and throws, so
            // the copy below is skipped.
            if (exitCode == 1603 &&
                setupDescription.License is not null)
            {
                CheckLogForLicenseError(tempLogFilePath);
            }

            // Copied before the success check so that failed installs still leave their log in the
            // agent directory.
            ReSaveInstallCspLogToAgentLogDir("install", tempLogFilePath);

            // 3010 counts as success because REBOOT=R leaves the required reboot pending instead
            // of performing it.
            if (!IsMsiSuccessCode(exitCode))
            {
                throw new Exception($"MSI exit code не является успешным: {exitCode}!");
            }

            return CryptoProviderInstallationResult.Success;
        }
        finally
        {
            FileSystemAssistant.TryDeleteFile(tempLogFilePath);
        }
    }

    /// <summary>
    /// Only CryptoProviderType.Undefined reaches DeleteCryptoPro; any other type logs a warning and
    /// throws NotImplementedException.
    /// </summary>
    public override CryptoProviderDeleteResult UnInstallCryptoProvider(CryptoProviderDelete cryptoProviderDelete)
    {
        GetInstalledCryptoProviderInfo2();

        if (cryptoProviderDelete.Type != CryptoProviderType.Undefined)
        {
            Logger.LogWarning($"Не сможем удалить крипто-провайдер типа [{cryptoProviderDelete.Type}] так как не умеем это делать на текущий момент!");
            throw new NotImplementedException();
        }

        switch (cryptoProviderDelete.Type)
        {
            case CryptoProviderType.Undefined: return DeleteCryptoPro(cryptoProviderDelete.Silent);
            default:
                Logger.LogWarning($"Не сможем удалить крипто-провайдер типа [{cryptoProviderDelete.Type}] так как не умеем это делать на текущий момент!");
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Downloads the validation DLL into a new temp folder and hands its local path to
    /// CheckSerialExternal. If the downloaded path does not exist, it throws
    /// CpCheckDllNotFoundException carrying the link.
    /// </summary>
    public override async Task<bool> CheckSerial(string serialNumber, string dllLink)
    {
        var tempPath = CreateTempFolder();

        var dll = await DownloadFile(dllLink, tempPath);
        if (!File.Exists(dll))
        {
            throw new CpCheckDllNotFoundException(dllLink);
        }

        return CheckSerialExternal(serialNumber, dll);
    }

    /// <summary>
    /// Downloads the cleaner and waits for it. Exit 0 returns normally. Exit 5 with an "access
    /// denied" message in English or Russian becomes UnauthorizedAccessException; any other code
    /// becomes a generic exception. The temp folder is deleted in every case.
    /// </summary>
    public override async Task CleanCryptoProvider(CryptoProCleaningDescription cleaningDescription)
    {
        Logger.LogInformation("Начинаем очистку системы от криптопровайдера");
        var tempPath = CreateTempFolder();
        try
        {
            var setupPath = await DownloadFile(cleaningDescription.SetupUrl, tempPath);

            Logger.LogInformation($"Запускаем скачанный клинер из-под админа. Состояние silent режима: {cleaningDescription.Silent}");
            // In silent mode the cleaner gets "/s" and a hidden window; otherwise it runs with no
            // arguments.
            using var proc = ProcessRunner.CreateProcessFor(setupPath, cleaningDescription.Silent ? "/s" : string.Empty, null, true);
            if (cleaningDescription.Silent)
            {
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            proc.Start();
            proc.WaitForExit();
            Logger.LogInformation($"Процесс очистки системы от криптопровайдера завершен с кодом [{proc.ExitCode}]");
            if (proc.ExitCode == 0)
            {
                return;
            }

            //выкидываем исключения, так-то оно не получается протестить (только знаю что кп запрещает запускать несколько операций установка/удаление)
            var output = await proc.StandardOutput.ReadToEndAsync();
            // Exit code 5 alone is not enough: the output text must also match, or execution falls
            // through to the generic exception.
            if (proc.ExitCode == 5) //отказано в доступе
            {
                //такая вот фигня - да, английская версия от русской отличается сообщением
                if (output.Contains("Access denied", StringComparison.OrdinalIgnoreCase) ||
                    output.Contains("Отказано в доступе", StringComparison.OrdinalIgnoreCase))
                {
                    throw new UnauthorizedAccessException();
                }
            }

            // This exception, like the UnauthorizedAccessException above, is caught by the catch
            // (Exception) below, which logs it and rethrows it unchanged.
            throw new Exception($"Неизвестная ошибка при выполнении скачанного клинера! Exit code: {proc.ExitCode}");
        }
        catch (Win32Exception w32Ex)
        {
            Logger.LogWarning($"При выполнении ошибка Win32 {w32Ex.Message} с кодом {w32Ex.NativeErrorCode}");
            // A start failure with native code 1223 (the start was cancelled) is reported as
            // UnauthorizedAccessException; other Win32 errors are rethrown as they are.
            if (w32Ex.NativeErrorCode == 1223)
            {
                throw new UnauthorizedAccessException();
            }

            throw;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Ошибка при очистке системы от криптопровайдера.");
            throw;
        }
        finally
        {
            FileSystemAssistant.TryDeleteDirectory(tempPath);
        }
    }

    /// <summary>
    /// Only tokenLib reaches the adapter; the cryptoProvider argument does not affect the result.
    /// </summary>
    public override Dictionary<string, string> GetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib)
    {
        if (!CryptoProInfoAdapter.IsCryptoExist())
        {
            Logger.LogWarning("Не найден крипто провайдер КриптоПро!");
            throw new CryptoProviderNotFoundException();
        }

        return CryptoProInfoAdapter.GetLibStatus(tokenLib);
    }

    /// <summary>
    /// Like GetLibStatus, it requires the provider to be present and forwards only tokenLib and the
    /// parameters, returning the adapter's dictionary.
    /// </summary>
    public override Dictionary<string, string> SetLibStatus(CryptoProviderType cryptoProvider, TokenType tokenLib, Dictionary<string, string> statusParams)
    {
        if (!CryptoProInfoAdapter.IsCryptoExist())
        {
            Logger.LogWarning("Не найден крипто провайдер КриптоПро!");
            throw new CryptoProviderNotFoundException();
        }

        return CryptoProInfoAdapter.SetLibStatus(tokenLib, statusParams);
    }

    /// <summary>
    /// Double quotes inside property values are doubled, as msiexec expects. Example: silent
    /// install, path C:\t\cp.msi, user name A"B, no organization, key K1, log L gives: /qn /i
    /// "C:\t\cp.msi" REBOOT=R USERNAME="A""B" PIDKEY="K1" /l* "L".
    /// </summary>
    private string BuildCryptoProInstallationArgs(string installerPath, CryptoProviderSetupDescription setupDescription, string pathToLogFile, bool addPidKey = true)
    {
        var args = new StringBuilder();
        if (setupDescription.SilentInstall)
        {
            //устанавливать в тихом режиме
            args.Append("/qn ");
        }

        args.Append($"/i \"{installerPath}\" REBOOT=R "); //перезагрузка нам не нужна

        if (setupDescription.License is not null)
        {
            if (!string.IsNullOrWhiteSpace(setupDescription.License.UserName))
            {
                args.Append($"USERNAME=\"{setupDescription.License.UserName.Replace("\"", "\"\"")}\" ");
            }

            if (!string.IsNullOrWhiteSpace(setupDescription.License.OrganizationName))
            {
                args.Append($"COMPANYNAME=\"{setupDescription.License.OrganizationName.Replace("\"", "\"\"")}\" ");
            }

            if (addPidKey)
            {
                // A null LicenseKey yields PIDKEY="", because the null-conditional result
                // interpolates as an empty string.
                args.Append($"PIDKEY=\"{setupDescription.License.LicenseKey?.Replace("\"", "\"\"")}\" ");
            }
        }

        // The "/l*" switch logs all message types to this file; CheckLogForLicenseError searches
        // this log for the invalid-key marker.
        args.Append($"/l* \"{pathToLogFile}\" ");

        return args.ToString();
    }

    /// <summary>
    /// Gets the installed product code from the adapter and runs "msiexec /x" on it. An empty code
    /// throws CryptoProviderNotFoundException before any temp file is created. Example: code {X},
    /// silent gives: " /x {X} /qn /l* "path" REBOOT=R".
    /// </summary>
    private CryptoProviderDeleteResult DeleteCryptoPro(bool silent)
    {
        var uuid = CryptoProInfoAdapter.GetProductIdentificatorOfCurrentVersion();
        if (string.IsNullOrEmpty(uuid))
        {
            Logger.LogWarning("Не сможем удалить крипто-провайдер так как не нашли его в реестре!");
            throw new CryptoProviderNotFoundException();
        }

        var logFilePath = Path.GetTempFileName();

        var quietOption = silent ? " /qn" : "";
        var msiArgs = $" /x {uuid}{quietOption} /l* \"{logFilePath}\" REBOOT=R";
        try
        {
            var exitCode = StartMsiExecProcess(msiArgs);

            // The log is copied before translation so it is kept even when translation throws.
            ReSaveInstallCspLogToAgentLogDir("delete", logFilePath);

            return TranslateCryptoProviderDeleteResult(exitCode);
        }
        catch (UnauthorizedAccessException)
        {
            throw;
        }
        catch (AnotherInstallProcessAlreadyRunException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Неожиданная ошибка при попытке удалить кп через msiexec с аргументами [" + msiArgs + "]");
            return new CryptoProviderDeleteResult(ex.HResult) { OtherError = true };
        }
        finally
        {
            FileSystemAssistant.TryDeleteFile(logFilePath);
        }
    }

    /// <summary>
    /// Returns msiexec's exit code. If the process cannot start, it returns the Win32 native error
    /// code instead, so callers treat a start failure such as 1223 the same as an exit code.
    /// </summary>
    private int StartMsiExecProcess(string args)
    {
        try
        {
            // Masks the license key before logging. The pattern accepts doubled quotes, so
            // PIDKEY="a""b" becomes PIDKEY="***" as a whole instead of leaking the part after the
            // escaped quote.
            var argsForLog = Regex.Replace(args, "PIDKEY=\"(?:[^\"]|\"\")*\"", "PIDKEY=\"***\"");
            Logger.LogInformation("Начинаем работы с msiexec. Аргуметы для команды [" + argsForLog + "]");
            using var msi = ProcessRunner.CreateProcessFor("msiexec", args, null, true);
            msi.Start();
            msi.WaitForExit();
            Logger.LogInformation($"Процесс работы с msiexec завершен с кодом [{msi.ExitCode}]");

            return msi.ExitCode;
        }
        catch (Win32Exception w32Ex)
        {
            Logger.LogWarning($"При выполнении ошибка Win32 {w32Ex.Message} с кодом {w32Ex.NativeErrorCode}");

            return w32Ex.NativeErrorCode;
        }
    }

    /// <summary>
    /// Reads the whole msiexec log. If the InvalidProductID marker appears, it copies the log to
    /// the agent directory and throws LicenseKeyNotValidException; otherwise it returns and
    /// installation handling continues. A failure to read the file propagates out of
    /// InstallCryptoPro.
    /// </summary>
    private void CheckLogForLicenseError(string pathToLogFile)
    {
        Logger.LogInformation("Ищем в файле логов информацию о том что ключ активации кп не валиден.");
        var logContent = File.ReadAllText(pathToLogFile);
        if (logContent.Contains("InvalidProductID"))
        {
            Logger.LogWarning("Нашли в файле логов инфу о том что ключ активации кп не валиден. Расскажем об этом юзеру!");
            //пересохраняем логи
            ReSaveInstallCspLogToAgentLogDir("install", pathToLogFile);

            throw new LicenseKeyNotValidException();
        }
    }

    /// <summary>
    /// Never throws. A missing temp log or an unknown agent directory only logs a warning, and any
    /// other error is caught and logged.
    /// </summary>
    private void ReSaveInstallCspLogToAgentLogDir(string operationType, string pathToTempLogFile)
    {
        try
        {
            Logger.LogInformation("Будем пересохранять логи работы инсталлятора КП в папку логов ТА");
            if (!File.Exists(pathToTempLogFile))
            {
                Logger.LogWarning("Не сможем сохранить информацию о работе инсталлятора КП так как логов по пути [" + pathToTempLogFile + "] НЕТ!");
                return;
            }

            var agentLogPath = _agentLogProvider.GetCurrentLogDir();
            if (string.IsNullOrEmpty(agentLogPath))
            {
                Logger.LogWarning("Не сможем пересохранить логи работы инсталлятора КП так как не знаем текущую папку ТА!");
                return;
            }

            var folderToInstall = Path.Combine(agentLogPath, "CpOperateLog");
            if (!Directory.Exists(folderToInstall))
            {
                Directory.CreateDirectory(folderToInstall);
            }

            // Names the copy CP_<operation>_yyyy-MM-dd_HH_mm_ss.log in local time. Two copies of
            // the same operation within one second collide; File.Copy then throws, and the catch
            // below logs it.
            var destFilePath = Path.Combine(folderToInstall, "CP_" + operationType + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss") + ".log");
            File.Copy(pathToTempLogFile, destFilePath);

            Logger.LogInformation($"Логи работы инсталлятора кп после операции [{operationType}] были сохранены по пути [{destFilePath}]");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Ошибка при попытке пересохранить логи установки КП после операции [" + operationType + "]");
        }
    }

    /// <summary>
    /// Returns null for success (0 or 3010), so callers see a result object only for failures.
    /// Codes 1223 and 1618 (another installation already running) throw. Known installer codes are
    /// grouped into SystemError, UserCancel or GlobalError; any other code, for example 1605,
    /// becomes OtherError.
    /// </summary>
    private static CryptoProviderDeleteResult? TranslateCryptoProviderDeleteResult(int exitCode)
    {
        switch (exitCode)
        {
            case 0: //ERROR_SUCCESS - успешно - тут не может претендовать на SuccessRestartRequired так как мы не ставим флаг
            case 3010: //ERROR_SUCCESS_REBOOT_REQUIRED - операция успешно завершена. Перезагрузка обязательна
                return null;
            case 1223: throw new UnauthorizedAccessException("Не хватает прав на запуск удаления крипто про ибо пользователь отменил ввод пароля.");
            case 1618: throw new AnotherInstallProcessAlreadyRunException();
            case 1601: //ERROR_INSTALL_SERVICE_FAILURE - сбой службы установщика Windows. Обратитесь к Майкрософт.
            case 1625: //ERROR_INSTALL_PACKAGE_REJECTED - операция установки не выполнена, так как политика системы блокирует установку.
            case 1632: //ERROR_INSTALL_TEMP_UNWRITABLE - невозможно установить временный файл
            case 1640: //ERROR_INSTALL_REMOTE_PROHIBITED - установка запрещена в удаленном сеансе служб терминалов
                return new CryptoProviderDeleteResult(exitCode) { SystemError = true };
            case 1602: //ERROR_INSTALL_USEREXIT - пользовательская отмена.
                return new CryptoProviderDeleteResult(exitCode) { UserCancel = true };
            case 1603: //ERROR_INSTALL_FAILURE - ошибка во время установки
            case 1610: //ERROR_BAD_CONFIGURATION - данные конфигурации продукта повреждены
            case 1619: //ERROR_INSTALL_PACKAGE_OPEN_FAILED - не удается открыть установочный пакет.
            case 1627: //ERROR_FUNCTION_FAILED - сбой функции во время выполнения
                return new CryptoProviderDeleteResult(exitCode) { GlobalError = true };
        }

        return new CryptoProviderDeleteResult(exitCode) { OtherError = true };
    }

    /// <summary>
    /// Uses the same success pair as TranslateCryptoProviderDeleteResult: 0, or 3010 with a reboot
    /// pending.
    /// </summary>
    private bool IsMsiSuccessCode(int exitCode)
    {
        return exitCode == 0 || exitCode == 3010;
    }

    /// <summary>
    /// Проверка связки заводской номер :: отпечаток железа
    /// </summary>
    /// <param name="serialNumber">Заводской номер</param>
    /// <param name="dllLink">Полный путь скачанной библиотеки валидации ЗН</param>
    /// <returns></returns>
    private bool CheckSerialExternal(string serialNumber, string dllLink)
    {
        // Loads the downloaded DLL by full path; a zero handle means loading failed.
        var library = NativeMethods.LoadLibrary(dllLink);
        if (library == IntPtr.Zero)
        {
            throw new ArgumentException("Failed to load CPP dll " + dllLink);
        }

        const string validateLicenseName = "ValidateLicense";
        // Looks up the exported ValidateLicense function in the loaded module; a zero pointer
        // means the DLL does not export it.
        var functionPtr = NativeMethods.GetProcAddress(library, validateLicenseName);
        if (functionPtr == IntPtr.Zero)
        {
            throw new ArgumentException("Failed to locate " + validateLicenseName + " method within the " + dllLink);
        }

        // Wraps the native pointer as a cdecl delegate that passes both strings as UTF-16,
        // matching the attributes on the ValidateLicense declaration.
        var check = (ValidateLicense?)Marshal.GetDelegateForFunctionPointer(functionPtr, typeof(ValidateLicense)) ?? throw new Exception("Непонятная ошибка. ValidateLicenseDelegate!");
        // The product code argument is always an empty string; the serial number goes in as the
        // product key, and the native boolean is returned as is.
        return check.Invoke(string.Empty, serialNumber);
    }

    /// <summary>
    /// Native методы для вызова dll динамически
    /// </summary>
    private static class NativeMethods
    {
        /// <summary>
        /// Native метод LoadLibrary 
        /// </summary>
        /// <param name="dllToLoad">Полный путь dll библиотеки</param>
        /// <returns>Ссылка на начало загруженной в память библиотеки</returns>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// Native метод GetProcAddress
        /// </summary>
        /// <param name="hModule">Ссылка на начало загруженной библиотеки</param>
        /// <param name="procedureName">Имя функции для поиска</param>
        /// <returns>Ссылка на начало функции</returns>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// Native метод FreeLibrary
        /// </summary>
        /// <param name="hModule">Ссылка на начало загруженной библиотеки</param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }

    /// <summary>
    /// Объявление делегата функции ValidateLicense для проверки заводского номера 
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    private delegate bool ValidateLicense([MarshalAs(UnmanagedType.LPWStr)] string wszProductCode, [MarshalAs(UnmanagedType.LPWStr)] string wscProductKey);
}
