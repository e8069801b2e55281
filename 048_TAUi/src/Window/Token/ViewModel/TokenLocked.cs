/*
 * Instruction window for a locked token, with an error icon, a fixed title, support text built
 * from the company-name constant, and a visible link to the instruction URL from the link
 * constants.
 */
using TA.Constants;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Common.ViewModel;

namespace TA.Ui.Window.Token.ViewModel;

public class TokenLocked : BaseInstruction
{
    /// <summary>
    /// Fixed at true, so the link is always shown for this window.
    /// </summary>
    private readonly bool _linkIsVisible = true;

    public override string ContentTitle => "Токен заблокирован";

    public string SupportText =>
        "Если 10 раз ввести не тот пароль,\nблокируется доступ к сервисам " + Global.CompanyName +
        ".\nРазблокируйте токен и доступ\nвосстановится.";

    public override bool LinkIsVisible => _linkIsVisible;

    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.CrossError;

    public override string LinkText => "Инструкция: как разблокировать токен";

    public override string InstructionUrl => Links.UserHelps.TokenLockedInstruction;

    public TokenLocked()
    {
    }
}
