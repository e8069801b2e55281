namespace TA.Ui.Window.TextMessage.Model;

/// <summary>
/// The button sets a text message window offers.
/// </summary>
public enum TextMessageButtons
{
    Close,
    ContinueCancel
}

/// <summary>
/// The button the user pressed in a text message window.
/// </summary>
public enum TextMessageResult
{
    Close,
    Continue,
    Cancel
}
