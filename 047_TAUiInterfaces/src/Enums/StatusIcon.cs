namespace TA.Ui.Interfaces.Enums;

/// <summary>
/// The values follow declaration order, so reordering members changes their numbers.
/// </summary>
public enum StatusIcon
{
    Information,
    Success,
    Warning,
    Error
}
