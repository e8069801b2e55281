/*
 * Settings for a notification's action button: text, icon and click delegate, with the button
 * visible unless SuccessButtonVisible is set false.
 */
using System;
using TA.Ui.Interfaces.Enums;

namespace TA.Ui.Interfaces.Models;

public class NotificationButtonSettings
{
    public bool SuccessButtonVisible { get; set; } = true;
    public string SuccessButtonText { get; set; }
    public NotificationButtonIcon NotificationButtonIcon { get; set; }
    public Action OnSuccessButtonClickCommand { get; set; }
}
