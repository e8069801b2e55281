using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Enums;
using TA.Ui.Interfaces.Models;
using Updater.Interfaces;

namespace Updater
{
    /// <summary>
    /// Tells the user through the tray's notifications why an update did not happen.
    /// </summary>
    public class NotificationsProvider : INotificationsProvider
    {
        private readonly IUiOperation _uiOperation;

        public NotificationsProvider(IUiOperation uiOperation)
        {
            _uiOperation = uiOperation;
        }

        public void ShowErrorUpdateIfNoSpace(string diskName, int minFreeSpaceMb)
        {
            Show("Не удалось обновить агент: на диске ", diskName, $" меньше {minFreeSpaceMb} МБ свободного места.");
        }

        public void ShowErrorUpdateNetwork()
        {
            Show("Не удалось обновить агент: ", "ошибка сети", " при скачивании обновления.");
        }

        private void Show(string start, string bold, string afterBold)
        {
            _uiOperation.QueueNotification(new NotificationInfo
            {
                StatusIcon = StatusIcon.Error,
                Text = new NotificationText { StartText = start, BoldText = bold, AfterBoldText = afterBold }
            });
        }
    }
}
