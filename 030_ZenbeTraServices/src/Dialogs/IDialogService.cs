using ZenbeTra.Cryptography;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Dialogs;
using Device = ZenbeTra.Models.Device;

/// <summary>
/// The app's dialogs: alerts, confirmations, prompts (text, password, time), file and folder
/// pickers, and the busy dialogs shown while work runs.
/// </summary>
public interface IDialogService
{
    Task<bool> Alert(WindowLevel level, MessageType type, string title, string message, string closeLabel = null, bool isRepeat = true, string messageSecondary = null);

    Task AlertDialogHorizontal(WindowLevel level, MessageType type, string title, string message, string closeLabel = null);

    Task<bool> Confirm(WindowLevel level, MessageType type, string title, string message, string yesLabel = null, string noLabel = null, string secondaryMessage = null, bool invertPrimary = false);

    Task<bool> ConfirmDevices(WindowLevel level, MessageType type, string title, string message, IEnumerable<Device> devices, string yesLabel = null, string noLabel = null, string secondaryMessage = null);

    Task<bool> ConfirmChannels(WindowLevel level, MessageType type, string title, string message, IEnumerable<Channel> channels, string yesLabel = null, string noLabel = null, string secondaryMessage = null);

    Task<bool> ConfirmList(WindowLevel level, MessageType type, string title, string message, Queue<string> queue, string yesLabel = null, string noLabel = null, string secondaryMessage = null);

    Task<bool> ConfirmDevicesOK(WindowLevel level, MessageType type, string title, string message, IEnumerable<Device> devices, string yesLabel = null, string secondaryMessage = null);

    Task<ImportType> SelectImportType();

    Task<byte> SelectAddDeviceType();

    Task<(bool, CryptoString)> PromptPassword(WindowLevel level, MessageType type, string title, string message, string watermark = null, string confirmLabel = null, string cancelLabel = null, string messageSecondary = null);

    Task<(bool, string)> PromptText(WindowLevel level, MessageType type, string title, string message, string watermark = null, string text = null, string confirmLabel = null, string cancelLabel = null, string messageSecondary = null, int maxLength = int.MaxValue, string pattern = null);

    Task<(bool, TimeSpan)> OpenTimePicker(WindowLevel level, MessageType type, string title, string message, TimeSpan selectedTime, TimeSpan minTime, string confirmLabel = null, string cancelLabel = null, string messageSecondary = null);

    Task<string> OpenFile(IEnumerable<(string extension, string label)> extensions);

    Task<string> OpenFile(List<string> extension = null, string extensionName = null, string directory = null);

    Task<string[]> OpenFiles(List<string> extension = null, string extensionName = null, string directory = null, bool allowMultiple = false);

    Task<string> SaveFile(string defaultPath, string defaultName, string fileType);

    Task<string> OpenFolder(string directory);

    void ShowConnecting(WindowLevel windowLevel = WindowLevel.Normal);

    void HideConnecting();

    void ShowSendingMessage();

    void HideSendingMessage();

    void ShowSending();

    void HideSending();

    void ShowAuthenticating();

    void HideAuthenticating();

    void ShowSynchronizing();

    void HideSynchronizing();

    Task<bool> ConnectionStatusDevice(WindowLevel level, MessageType type, string title, string message, Device device, string yesLabel = null, string noLabel = null);

    void ShowProcessingProgress(WindowLevel windowLevel, string title, string message, string secondaryMessage, int millisecondsDelay = 0, TypesProgress typesProgress = TypesProgress.Indeterminate, IObservable<double> onProgress = null);

    void HideProcessingProgress();
}
