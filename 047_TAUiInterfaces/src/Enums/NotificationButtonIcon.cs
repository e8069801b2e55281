namespace TA.Ui.Interfaces.Enums
{
    /// <summary>
    /// None means the button shows no icon. The other names are the same two values under the
    /// names callers use: Empty is None; Avalonia, External and Double all show the Sprinter icon
    /// of the online service the button links to, the only button icon the UI holds.
    /// </summary>
    public enum NotificationButtonIcon
    {
        None,
        Sprinter,
        Empty = None,
        Avalonia = Sprinter,
        External = Sprinter,
        Double = Sprinter
    }
}
