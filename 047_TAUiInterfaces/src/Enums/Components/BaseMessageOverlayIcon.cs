namespace TA.Ui.Interfaces.Enums.Components;

/// <summary>
/// The icon over a message window; a member's name is the name of its picture.
/// </summary>
public enum BaseMessageOverlayIcon
{
    Success,
    CrossError,
    ExclamationTriangleWarn,
    Question,
    Input,
    KeyInfo,
    Loader
}
