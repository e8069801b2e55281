using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Enums;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services.Notification;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Enums;
using TA.Ui.Interfaces.Models;

namespace TA.OS.AutoSign.Services.Notification;

/// <summary>Tells the user through the tray why auto-sign stopped for an organisation.</summary>
public class AutoSignNotificationProvider : IAutoSignNotificationProvider
{
    private readonly IUiOperation _uiOperation;
    private readonly ILogger<AutoSignNotificationProvider> _logger;

    public AutoSignNotificationProvider(IUiOperation uiOperation, ILogger<AutoSignNotificationProvider> logger)
    {
        _uiOperation = uiOperation;
        _logger = logger;
    }

    public void HandleNotificationWihCertError(CertStatus certStatus, OrgData orgData) =>
        Notify(StatusIcon.Error, "Автоподпись остановлена: ошибка сертификата (" + certStatus + ") для ", orgData.OrgName);

    public void HandleOSAuthError(OrgData orgData) =>
        Notify(StatusIcon.Warning, "Автоподпись остановлена: необходимо заново войти под ", orgData.OrgName);

    public void HandleTariffExpired(OrgData orgData) =>
        Notify(StatusIcon.Warning, "Автоподпись остановлена: истек тариф для ", orgData.OrgName);

    public void HandleOSServerError() =>
        Notify(StatusIcon.Error, "Автоподпись остановлена: сервер недоступен", null);

    public void HandleCryptoProExpired() =>
        Notify(StatusIcon.Error, "Автоподпись остановлена: истекла лицензия КриптоПро", null);

    private void Notify(StatusIcon icon, string text, string boldText)
    {
        try
        {
            _uiOperation.QueueNotification(new NotificationInfo
            {
                StatusIcon = icon,
                Text = new NotificationText { StartText = text, BoldText = boldText }
            });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при попытке показать уведомление автоподписи!");
        }
    }
}
