/*
 * Reports whether the configured Windows service is installed and running, which account it runs
 * under, and whether this process is elevated. CheckDcService queries the service controller and
 * the registry into a DcServiceInfo, and Handler maps that to the output. When the account is not
 * LocalSystem, Handler compares it with the current user. When the service runs as LocalSystem and
 * the process is elevated, the shared IDoclinerStatus is switched to system status.
 */
using System;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using Helpers.Business;
using Helpers.SystemInfo.Windows;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Support.CheckDoclinerService;
using Processor.Interfaces.DTO.Enums;
using Processor.Interfaces.Support;
using Processor.Processors.Support.CheckDoclinerService.InternalModels;

namespace Processor.Processors.Support.CheckDoclinerService;

/// <summary>
/// Обработчик для получения информации о сервисе Windows
/// </summary>
internal class WindowsHandler : BaseHandler
{
    private readonly ILogger<WindowsHandler> _logger;
    private readonly IDoclinerStatus _doclinerStatus;
    private readonly IConfig _config;

    public WindowsHandler(ILogger<WindowsHandler> logger, IDoclinerStatus doclinerStatus, IConfig config)
    {
        _logger = logger;
        _doclinerStatus = doclinerStatus;
        _config = config;
    }

    public override SupportPlatform SupportPlatform => SupportPlatform.Windows;

    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        additionalParams.CancellationToken.ThrowIfCancellationRequested();
        var dcState = CheckDcService();
        additionalParams.CancellationToken.ThrowIfCancellationRequested();
        var result = new OutputDto
        {
            IsElevated = LiteVersion.IsAdmin(),
            ServiceInstalled = dcState.IsExist
        };
        // IsWork and IsUserLocalSystem throw for an absent service, so they are only reached
        // inside this check; otherwise IsWorked, WorkedBy and OtherUserLogin keep their defaults.
        if (dcState.IsExist)
        {
            result.IsWorked = dcState.IsWork();
            if (dcState.IsUserLocalSystem())
            {
                result.WorkedBy = WorkType.LocalSystem;
                if (result.IsElevated) _doclinerStatus.SetSystemStatus();
            }
            else
            {
                // Only non-LocalSystem accounts are exposed through OtherUserLogin.
                result.OtherUserLogin = dcState.UserName;
                result.WorkedBy = IsUserEqualCurrent(dcState.UserName) ? WorkType.CurrentUser : WorkType.DifferentUser;
            }
        }

        return Task.FromResult(result);
    }

    private DcServiceInfo CheckDcService()
    {
        try
        {
            _logger.LogTrace($"Проверяем на наличие сервис DC с именем [{_config.DcServiceName}]");
            using var dcService = new ServiceController(_config.DcServiceName);
            // A missing service surfaces here: reading Status throws InvalidOperationException,
            // which is mapped to NotExist below.
            var status = dcService.Status;
            _logger.LogTrace($"Сервис есть. Проверяем имя пользователя от которого запущена служба!");
            using RegistryKey key =
                Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Services\" + dcService.ServiceName + @"\");
            // ObjectName holds the account the service runs under. A missing key or value gives an
            // empty name, which IsUserEqualCurrent treats as no match.
            var userName = (string)key?.GetValue("ObjectName") ?? "";
            _logger.LogTrace($"Пользователь из под которого запущена служба [{userName}]");
            return DcServiceInfo.ExistWithUser(userName, status);
        }
        catch (InvalidOperationException)
        {
            _logger.LogTrace("Сервис DC не найден!");
            return DcServiceInfo.NotExist();
        }
        catch (Exception ex)
        {
            // Any other failure, such as a non-string ObjectName value, is also reported as an
            // absent service.
            _logger.LogError(ex, "Ошибка при получении информации о сервисе DC");
            _logger.LogTrace("Ошибка при поиске сервиса DC! Будет вернут пустой результат!");
            return DcServiceInfo.NotExist();
        }
    }

    /// <summary>
    /// Проверяем запущен ли сервис от текущего пользователя
    /// </summary>
    private bool IsUserEqualCurrent(string serviceStartedUserName)
    {
        // Empty names on either side never match; otherwise both are reduced to the bare user name
        // and compared ignoring case.
        var currentUserName = Environment.UserName;
        if (string.IsNullOrEmpty(currentUserName)) return false;
        if (string.IsNullOrEmpty(serviceStartedUserName)) return false;
        var currentUserShortName = RemoveUserGroupAndMail(currentUserName);
        var serviceUserShortName = RemoveUserGroupAndMail(serviceStartedUserName);
        return string.Equals(currentUserShortName, serviceUserShortName, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Избавляемся от группы если указана.
    /// И от почты
    /// </summary>
    private string RemoveUserGroupAndMail(string userName)
    {
        // Drops everything up to the first backslash, then everything from the first '@'. For
        // example, "DOMAIN\name@host" becomes "name@host" and then "name".
        if (userName.Contains("\\"))
        {
            var index = userName.IndexOf('\\');
            userName = userName.Substring(index + 1, userName.Length - index - 1);
        }

        if (userName.Contains("@"))
        {
            var index = userName.IndexOf('@');
            userName = userName.Substring(0, index);
        }

        return userName;
    }
}
