/*
 * An in-app notification that gets a new GUID Id and a UTC timestamp when created. Of all its
 * properties, only IsRead raises change notifications, so bindings do not see later changes to the
 * others.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace obveLin.Models;

public class Notification : ObservableObject
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public NotificationType Type { get; set; }

    public string? Tag { get; set; }

    public string Title { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public DateTime Timestamp { get; set; } = DateTime.UtcNow;

    public string? Subject { get; set; }

    public NotificationCollapseMode CollapseMode { get; set; }

    /// <summary>
    /// Starts at 1 so that a new notification counts itself.
    /// </summary>
    public int OccurrenceCount { get; set; } = 1;

    private bool _isRead;
    public bool IsRead
    {
        get => _isRead;
        set => SetProperty(ref _isRead, value);
    }

    public object? Payload { get; set; }
}
