/*
 * Error window shown after data collection that offers to open the logs folder or to retry.
 */
using ReactiveUI;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.DataCollect.ViewModel;

public class ErrorCollect : BaseMessageWindow
{
    public ErrorCollect()
    {
        PrimaryButtonContent = "Открыть папку логов";
        PrimaryButtonCommand = ReactiveCommand.Create(OpenLogsDirBtnClickCommand);
        SecondaryButtonContent = "Попробовать снова";
        SecondaryButtonCommand = ReactiveCommand.Create(RetryBtnClickCommand);
    }

    /// <summary>
    /// Each button sets its flag and then requests closing, so the caller reads these flags after
    /// the window closes; both stay false when it closes another way.
    /// </summary>
    public bool IsRetryBtnClicked { get; private set; }
    public bool IsOpenLogsDirBtnClicked { get; private set; }

    public override string ContentTitle => "Ошибка";
    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.CrossError;

    public void RetryBtnClickCommand()
    {
        IsRetryBtnClicked = true;
        OnClosingRequest();
    }
    public void OpenLogsDirBtnClickCommand()
    {
        IsOpenLogsDirBtnClicked = true;
        OnClosingRequest();
    }
}
