using System.Collections.ObjectModel;
using obveLin.Models;
using obveLin.Util;

namespace obveLin.Services;

/// <summary>
/// The rows of the notifications drawer, newest first. Notifications with a tag collapse as their
/// CollapseMode says: Replace drops the earlier row with the same tag and subject, Combine folds a
/// repeated error into the earlier row and counts it. With toasts on, the newest notification
/// also pops up as a toast; closing the toast marks it read.
/// </summary>
public class NotificationService(bool toasts = false) : INotificationService
{
    public ObservableCollection<Notification> Notifications { get; } = [];

    private Notification? FindSame(Notification notification) => Notifications.FirstOrDefault(n =>
        n.Type == notification.Type &&
        (notification.Tag != null
            ? n.Tag == notification.Tag && n.Subject == notification.Subject
            : n.Tag == null && n.Title == notification.Title && n.Message == notification.Message));

    public void AddNotification(Notification notification)
    {
        var same = notification.CollapseMode == NotificationCollapseMode.None ? null : FindSame(notification);
        if (same != null)
        {
            Notifications.Remove(same);
        }
        Notifications.Insert(0, notification);
        if (toasts)
        {
            TrayNotifications.ShowNotification(notification.Title, notification.Message, notification.Type switch
            {
                NotificationType.Error => "❌",
                NotificationType.Warning => "⚠️",
                NotificationType.UpdateAvailable => "⬆️",
                _ => "ℹ️",
            }, notificationId: notification.Id, onUserDismissed: () => notification.IsRead = true,
                occurrenceCount: notification.OccurrenceCount, totalCount: Notifications.Count);
        }
    }

    public void ReportError(string title, Exception e, string? tag = null, string? subject = null,
        NotificationCollapseMode collapseMode = NotificationCollapseMode.Combine)
    {
        var (summary, hasDetails) = ErrorDisplayHelper.Summarize(e);
        var occurrence = new ErrorOccurrence(DateTime.UtcNow, summary, e.Message, hasDetails);
        var notification = new Notification
        {
            Type = NotificationType.Error,
            Title = title,
            Message = summary,
            Tag = tag,
            Subject = subject,
            CollapseMode = collapseMode,
            Payload = new ErrorNotificationPayload(title, [occurrence]),
        };
        if (collapseMode == NotificationCollapseMode.Combine && FindSame(notification) is { Payload: ErrorNotificationPayload earlier } same)
        {
            notification.OccurrenceCount = same.OccurrenceCount + 1;
            notification.Payload = new ErrorNotificationPayload(title, [.. earlier.Occurrences, occurrence]);
        }
        AddNotification(notification);
    }

    public void RemoveNotification(string id) => Remove(Notifications.Where(n => n.Id == id).ToList());

    public void Dismiss(string tag, string? subject = null) =>
        Remove(Notifications.Where(n => n.Tag == tag && (subject == null || n.Subject == subject)).ToList());

    public void DismissAllWithTag(string tag) => Dismiss(tag);

    public void ClearAll() => Remove(Notifications.ToList());

    private void Remove(List<Notification> removed)
    {
        foreach (var n in removed)
        {
            Notifications.Remove(n);
            if (toasts) TrayNotifications.CloseNotification(n.Id);
        }
        if (toasts && removed.Count > 0) TrayNotifications.UpdateActiveCount(Notifications.Count);
    }
}
