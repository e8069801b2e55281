/*
 * Queues UI warnings for two auto-import problems of an organization: a folder that cannot be
 * accessed and authorization that must be redone. Each warning has a button that opens a page of
 * the installation service in the default browser. The page URL is built from configuration and
 * the organization id when the button is clicked. PathHelper shortens a folder path to its root
 * and last two parts for display.
 */
using System;
using System.Linq;
using System.Text;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Models.DB;
using TA.SW.Abstractions.Configurations;
using INotificationsHandler = TA.OS.AutoImport.Abstractions.Interfaces.Notifications.INotificationsHandler;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Enums;
using TA.Ui.Interfaces.Models;

namespace TA.OS.AutoImport.Notification
{
    public class NotificationsHandler : INotificationsHandler
    {
        private readonly IUiOperation _uiOperation;
        private readonly ISwConfiguration _swConfiguration;
        private readonly ILogger<NotificationsHandler> _logger;

        public NotificationsHandler(
            IUiOperation uiOperation, 
            ISwConfiguration swConfiguration,
            ILogger<NotificationsHandler> logger)
        {
            _uiOperation = uiOperation;
            _swConfiguration = swConfiguration;
            _logger = logger;
        }
        
        public void HandleDirAccessNotification(OrgData orgData)
        {
            try
            {
                // Building and queueing the notification, including the eager PreparePathToDesign
                // call, sits inside the try; a failure there, such as a null PathToFolder, is
                // logged and swallowed.
                _uiOperation.QueueNotification(new NotificationInfo()
                {
                    StatusIcon = StatusIcon.Warning,
                    ButtonSettings = new NotificationButtonSettings()
                    {
                        OnSuccessButtonClickCommand = () => { OpenLink(_swConfiguration.InstallationServiceUrl
                                                                       + string.Format(_swConfiguration.ChangeAutoImportDirPath,orgData.OrgId)); },
                        NotificationButtonIcon = NotificationButtonIcon.External,
                        SuccessButtonText = "Посмотреть"
                    },
                    Text = new NotificationText()
                    {
                        StartText = "Нет доступа к папке «",
                        BoldText = PathHelper.PreparePathToDesign(orgData.PathToFolder),
                        AfterBoldText = "». "
                                        + "\nПожалуйста, выберите другую папку"
                    }
                });


            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при попытке показать информацию о необходимости выбрать другую директорию!");
            }
        }

        public void HandleReAuthNotification(OrgData orgData)
        {
            try
            {
                _uiOperation.QueueNotification(new NotificationInfo()
                {
                    StatusIcon = StatusIcon.Warning,
                    ButtonSettings = new NotificationButtonSettings()
                    {
                        OnSuccessButtonClickCommand = () => { OpenLink(_swConfiguration.InstallationServiceUrl
                                                                       + string.Format(_swConfiguration.ReAuthAutoImportPath, orgData.OrgId)); },
                        NotificationButtonIcon = NotificationButtonIcon.Double,
                        SuccessButtonText = "Настроить автозагрузку"
                    },
                    Text = new NotificationText()
                    {
                        StartText = "Необходимо заново войти под ",
                        BoldText = orgData.OrgName
                    }
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при попытке показать информацию о необходимости переавторизации!");
            }
        }

        /// <summary>
        /// Открывает ссылку в браузере по умолчанию.
        /// </summary>
        /// <param name="link"> Ссылка.</param>
        private void OpenLink(string link)
        {
            _logger.LogTrace("Открываем ссылку [" + link + "]");
            global::Helpers.ExplorerOperator.OpenUrl(link);
        }
    }
    
    public static class PathHelper
    {
        /// <summary>
        /// Builds a display path that keeps the root and the last two segments. When '/' is
        /// present, the empty first segment of an absolute path is dropped and the root becomes
        /// '/...'. Otherwise backslash is the separator, and the first segment, such as a drive,
        /// becomes the root. For example, '/home/user/docs/reports/archive' has five segments and
        /// becomes '/.../reports/archive', while 'C:\a\b\c\d' becomes 'C:\...\c\d'.
        /// </summary>
        public static string PreparePathToDesign(string path)
        {
            StringBuilder resultPath = new StringBuilder();
            string separator = "/";
            string[] pathSplit;
            if (path.Contains(separator))
            {
                string[] split = path.Split(separator);
                pathSplit = split[0] == "" ? split.Skip(1).ToArray() : split;
                resultPath.Append("/...");
            }
            else
            {
                separator = "\\";
                string[] split = path.Split(separator);
                resultPath.Append(split[0] + "\\...");
                pathSplit = split.Skip(1).ToArray();
            }

            // Three or fewer segments after the root are shown unchanged and the prefix built
            // above is discarded; for example, 'C:\a\b' has two and is returned as is.
            if (pathSplit.Length <= 3)
                return path;

            foreach (string pathPart in pathSplit.TakeLast(2))
            {
                resultPath.Append(separator + pathPart);
            }
            
            return resultPath.ToString();
        }
    }
}
