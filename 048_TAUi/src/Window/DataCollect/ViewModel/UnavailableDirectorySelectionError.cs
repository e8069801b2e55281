/*
 * Error window whose single button records that the user chose to select another directory, then
 * requests closing so the caller can read IsSelectDirBtnClicked.
 */
using ReactiveUI;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.DataCollect.ViewModel;

public class UnavailableDirectorySelectionError : BaseMessageWindow
{
    public UnavailableDirectorySelectionError()
    {
        PrimaryButtonContent = "Выбрать папку";
        PrimaryButtonCommand = ReactiveCommand.Create(SelectDirBtnClickCommand);
    }

    /// <summary>
    /// Stays false if the window closes without the button.
    /// </summary>
    public bool IsSelectDirBtnClicked { get; private set; }

    public override string ContentTitle => "Ошибка";
    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.CrossError;

    public void SelectDirBtnClickCommand()
    {
        IsSelectDirBtnClicked = true;
        OnClosingRequest();
    }
}
