namespace TA.Ui.Interfaces.Enums;

/// <summary>
/// The values follow declaration order, so reordering members changes their numbers. Pending is
/// Information (the info icon) and PendingCriticalSystemOperation is Warning (the warning
/// triangle), under the names the UI uses.
/// </summary>
public enum StatusIcon
{
    Information,
    Success,
    Warning,
    Error,
    Pending = Information,
    PendingCriticalSystemOperation = Warning
}
