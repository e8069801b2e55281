using System.Collections.ObjectModel;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Toast;

/// <summary>
/// Short messages over the window: kept in a history with an unread count, and shown by the
/// overlay registered first.
/// </summary>
public interface IToastService
{
    Task ShowQueue(string message, MessageType messageType, ViewType context, Action? action = null, string? secondaryMessage = null, ToastState stateKey = ToastState.None, string? currentStatus = null);

    Task Show(string message, int seconds = 5, MessageType messageType = MessageType.Info, Action? action = null, string? secondaryMessage = null);

    void Register(IToastReceiver overlay);

    void Unregister(IToastReceiver overlay);

    ObservableCollection<ToastInfo> GetPastToasts();

    int GetUnreadCount();

    void ResetUnreadCount();
}

/// <summary>
/// An overlay that shows toasts.
/// </summary>
public interface IToastReceiver
{
    void Show(ZenbeTra.Models.Toast toast);
}
