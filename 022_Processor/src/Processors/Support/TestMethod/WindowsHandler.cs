/*
 * Windows implementation of the support self-test checks. It reads the browser version from the
 * registry, makes sure a domain is in the Trusted sites zone for the current user, and inspects
 * the GOST provider's registry settings. Each check catches its own exceptions, logs them, and
 * returns a readable message or status instead of throwing. The base handler receives its own
 * logger, created from the same factory.
 */
using System;
using Helpers.Business;
using Helpers.Exceptions;
using Helpers.SystemInfo.Windows;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Processor.Interfaces.Support;
using Processor.Processors.Support.TestMethod.Models;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Support.TestMethod;

internal class WindowsHandler : BaseHandler
{
    private readonly ILogger<WindowsHandler> _logger;


    public WindowsHandler(ILoggerFactory loggerFactory, IIxdeTro ixdeTro, IDoclinerStatus dcExistStatus,
        ICryptoProInfoAdapter cryptoProInfoAdapter, IDataCollector dataCollector)
        : base(loggerFactory.CreateLogger<BaseHandler>(), ixdeTro, dcExistStatus, cryptoProInfoAdapter,
            dataCollector)
    {
        _logger = loggerFactory.CreateLogger<WindowsHandler>();
    }

    public override SupportPlatform SupportPlatform => SupportPlatform.Windows;

    protected override string DetectIeVersion()
    {
        try
        {
            using var ieSubKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer");
            if (ieSubKey == null)
                return "Не удалось проверить версию Internet Explorer! Ключ не найден в реестре.";
            // A Version value that is absent or not a string is reported as a message rather than
            // returned.
            return ieSubKey.GetValue("Version") is not string value
                ? "Не удалось проверить версию Internet Explorer! Не найдено значение Version для ключа IE в реестре."
                : value;
        }
        catch (Exception ex)
        {
            var message = "Возникла ошибка при извлечении версии IE из реестра!";
            _logger.LogError(ex, message);
            return message;
        }
    }

    protected override string TrustJalmevoDomain()
    {
        const string trustJalmevo = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains\jalmevo.example";
        try
        {
            _logger.LogTrace("Проверяем домен!");
            var currentUser = Registry.CurrentUser;
            // Opens the domain key for writing, creating it when it is absent.
            using var jalmevoDotRuSubkey = currentUser.OpenSubKey(trustJalmevo, true)
                                          ?? currentUser.CreateSubKey(trustJalmevo);
            if (jalmevoDotRuSubkey == null)
                return "Не удалось добавить URL в доверенные узлы!";
            var value = jalmevoDotRuSubkey.GetValue("https");
            // In ZoneMap, value 2 for a scheme places the domain in the Trusted sites zone. The
            // value is written only when it is missing or different, and a non-numeric value
            // throws into the catch below.
            if (value == null || Convert.ToInt32(value) != 2) jalmevoDotRuSubkey.SetValue("https", 2, RegistryValueKind.DWord);
            _logger.LogTrace("Успешная проверка домена.");
            // The same success text is returned whether or not a write happened.
            return "https://*.jalmevo.example добавлен в доверенные узлы.";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Возникла ошибка при добавлении https://*.jalmevo.example в доверенные узлы!");
            return "Возникла ошибка при добавлении https://*.jalmevo.example в доверенные узлы!";
        }
    }

    protected override CheckCpResult CheckCp()
    {
        var result = new CheckCpResult();
        try
        {
            // On a 64-bit OS the provider is looked up under Wow6432Node, the 32-bit registry
            // view; on 32-bit Windows the plain path is used.
            var cpKeyPath =
                @"SOFTWARE\Wow6432Node\Microsoft\Cryptography\Defaults\Provider\Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";
            if (!Environment.Is64BitOperatingSystem)
                cpKeyPath = @"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";

            using var keyNode = Registry.LocalMachine.OpenSubKey(cpKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
            if (keyNode == null)
            {
                // A missing provider key ends the check with IntServiceCheckError and its own
                // message.
                result.CheckCpCode = CheckCpStatus.IntServiceCheckError;
                result.CheckCpMessage = "Не удалось проверить параметр хранения ключей службы Крипто-Про.";
                return result;
            }

            var cpModuleName = (string)keyNode.GetValue("CP Module Name");
            // StoreKeyInMemory becomes true only for the cpcspr.dll module; for any other or
            // absent module it stays null, not false.
            var keyInMemory = cpModuleName != null &&
                              string.Equals(cpModuleName, "cpcspr.dll", StringComparison.InvariantCultureIgnoreCase);
            if (keyInMemory)
                result.StoreKeyInMemory = true;
            result.CheckCpCode = CheckCpStatus.Ok;
            // The empty message makes CheckCpResult derive its text from the Ok code.
            result.CheckCpMessage = "";
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при проверки Крипто-Про!");
            result.CheckCpCode = CheckCpStatus.Unknown;
            // Status is Unknown, and the message appends the helper's text for the whole exception
            // chain.
            result.CheckCpMessage = "При проверке параметров Крипто-Про произошла ошибка: " +
                                    ExceptionHelper.GetAllInnerExceptionMessage(ex) + ".";
        }

        return result;
    }
}
