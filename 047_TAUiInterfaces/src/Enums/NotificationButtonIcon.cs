namespace TA.Ui.Interfaces.Enums
{
    /// <summary>
    /// None means the button shows no icon.
    /// </summary>
    public enum NotificationButtonIcon
    {
        None,
        Sprinter
    }
}
