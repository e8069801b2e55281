/*
 * Dialog view model that shows a title, an optional message and one of two button sets chosen by
 * the variant. Each button command stores its TextMessageResult and then calls the base
 * OnClosingRequest, so callers read Result once the window has closed.
 */
using ReactiveUI;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;
using TA.Ui.Window.TextMessage.Model;

namespace TA.Ui.Window.TextMessage.ViewModel;

public class TextMessage : BaseMessageWindow
{
    public TextMessage(BaseMessageOverlayIcon icon, TextMessageButtons variant, string title, string? message = null)
    {
        // No close-window command is assigned here, so only the button commands set Result.
        CloseWindowCommand = null;
        OverlayIcon = icon;
        ContentTitle = title;
        Message = message;
        DefineButtons(variant);
    }

    public override string ContentTitle { get; }

    public override BaseMessageOverlayIcon OverlayIcon { get; }

    public string? Message { get; set; }

    /// <summary>
    /// Keeps its default enum value until a button command runs.
    /// </summary>
    public TextMessageResult Result { get; private set; }

    /// <summary>
    /// True for any non-null message, including an empty string.
    /// </summary>
    public bool MessageVisible => Message != null;

    private void DefineButtons(TextMessageButtons variant)
    {
        // There is no default branch, so a variant other than these two leaves both buttons unset.
        switch (variant)
        {
            case TextMessageButtons.Close:
                PrimaryButtonContent = "Закрыть";
                PrimaryButtonCommand = ReactiveCommand.Create(() => OnClosingRequest(TextMessageResult.Close));
                break;
            case TextMessageButtons.ContinueCancel:
                PrimaryButtonContent = "Продолжить";
                PrimaryButtonCommand = ReactiveCommand.Create(() => OnClosingRequest(TextMessageResult.Continue));

                SecondaryButtonContent = "Отменить";
                SecondaryButtonCommand = ReactiveCommand.Create(() => OnClosingRequest(TextMessageResult.Cancel));
                break;
        }
    }

    /// <summary>
    /// Result is set before the base close request so that it is already stored when closing
    /// starts.
    /// </summary>
    protected virtual void OnClosingRequest(TextMessageResult result)
    {
        Result = result;
        OnClosingRequest();
    }
}
