/*
 * Everything passed to QueueNotification as one notification: its text, status icon and button
 * settings.
 */
using TA.Ui.Interfaces.Enums;

namespace TA.Ui.Interfaces.Models;

public class NotificationInfo
{
    public NotificationText Text { get; set; }
    public StatusIcon StatusIcon { get; set; }
    public NotificationButtonSettings ButtonSettings { get; set; }
}
