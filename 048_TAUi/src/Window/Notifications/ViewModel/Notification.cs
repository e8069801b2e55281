/*
 * View model for a notification window with three-part text (start, bold, end), a status icon and
 * an optional success button. The settings-based constructor copies the notification's text, picks
 * the icon path from its status enum, and wires the button to a caller action that runs before the
 * window closes. The parameterless constructor fills in fixed low-disk-space content and sets no
 * commands.
 */
using Avalonia.Media.Imaging;
using ReactiveUI;
using System;
using System.Reactive;
using TA.Ui.Interfaces.Models;
using TA.Ui.Support;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.Notifications.ViewModel;

public class Notification : BaseCustomWindow
{
    public Notification()
    {
        // The {400} placeholder just inserts the literal 400 into the message.
        NotificationStartText = $"Garnetix-Агент не смог обновиться — не хватает памяти на диске C {Environment.NewLine}{Environment.NewLine}Освободите {400}мб и перезапустите Агент";
        NotificationBoldText = "";
        NotificationEndText = "";
        StatusIconPath = "/Assets/icons/BaseMessageWindow/CrossError.svg";
        SuccessButtonIconVisible = false;
        SuccessButtonVisible = true;
        SuccessButtonText = "Хорошо";
    }
    public Notification(NotificationInfo notificationInfo)
    {
        CloseEvent = ReactiveCommand.Create(CloseEventCommand);
        NotificationStartText = notificationInfo.Text.StartText;
        NotificationBoldText = notificationInfo.Text.BoldText;
        NotificationEndText = notificationInfo.Text.AfterBoldText;
        // A notification given without button settings (the updater's, auto-sign's) shows no button.
        NotificationButtonSettings buttonSettings = notificationInfo.ButtonSettings ?? new NotificationButtonSettings { SuccessButtonVisible = false };
        // Stored so the click command can run it before closing.
        SuccessButtonPressed = buttonSettings.OnSuccessButtonClickCommand;
        SuccessButtonClick = ReactiveCommand.Create(SuccessButtonClickCommand);
        // The icon shows only when the button itself is visible and an icon other than None is
        // set.
        SuccessButtonIconVisible = buttonSettings.SuccessButtonVisible
                                   && buttonSettings.NotificationButtonIcon != NotificationButtonIcon.None;
        SuccessButtonVisible = buttonSettings.SuccessButtonVisible;
        if(SuccessButtonIconVisible)
        {
            // The bitmap is loaded only in that case; otherwise SuccessButtonIcon stays null.
            SuccessButtonIcon = ImageHelper.LoadFromResource(IconEnumConverter.ConvertButtonEnumToPath(buttonSettings.NotificationButtonIcon));
        }

        SuccessButtonText = buttonSettings.SuccessButtonText;
        StatusIconPath = IconEnumConverter.ConvertStatusIconEnumToPath(notificationInfo.StatusIcon);
    }

    public ReactiveCommand<Unit, Unit> SuccessButtonClick { get; }

    public ReactiveCommand<Unit, Unit> CloseEvent { get; }
    public string NotificationStartText { get; set; }
    public string NotificationBoldText { get; set; }
    public string NotificationEndText { get; set; }
    public Bitmap? SuccessButtonIcon { get; set; }
    public bool SuccessButtonIconVisible { get; set; }
    public bool SuccessButtonVisible { get; set; }
    public string SuccessButtonText { get; set; }
    public string StatusIconPath { get; set; }
    public Action SuccessButtonPressed { get; set; }

    public void SuccessButtonClickCommand()
    {
        // Runs the caller's action first, then closes.
        SuccessButtonPressed.Invoke();
        OnClosingRequest();
    }

    /// <summary>
    /// Closes without running the success action, so nothing the caller set up fires.
    /// </summary>
    public void CloseEventCommand()
    {
        OnClosingRequest();
    }
}
