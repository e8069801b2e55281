using TA.Ui.Interfaces.Models;
using System.Threading.Tasks;
using System;

namespace TA.Ui.Interfaces;

public interface IUiOperation
{
    /// <summary>
    /// The result is the text the user picked; description is only what the prompt shows.
    /// </summary>
    Task<string> SelectDirectoryByUser(string description);

    /// <summary>
    /// Queued, so it does not wait for the notification to be shown.
    /// </summary>
    void QueueNotification(NotificationInfo notificationInfo);
    
    // Окно ошибки о неактивности мастера ТА
    Task ShowMasterAgentUnavailableErrorWindow();
    
    // Окно истечения срока действия лицензии
    Task ShowCpLicenseExpiredWindow();
    
    // Окно о истечении срока действия лицензии
    Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate);
    
    // Логика окна приложения, которая может меняться на другой ОС (работает вместе с ITrayAccessor)
    Task ShowWindowWrapper(Func<Task> showWindowFunc);
}
