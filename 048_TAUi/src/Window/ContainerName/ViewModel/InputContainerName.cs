/*
 * Dialog view model asking for a new container name, with ResultName holding the entered text:
 * Save sets UserSuccessButtonPress and then closes, while Cancel only closes, so after closing
 * that flag tells the two apart.
 */
using ReactiveUI;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.ContainerName.ViewModel;

public sealed class InputContainerName : BaseMessageWindow
{
    private string _resultName;
    public InputContainerName()
    {
        PrimaryButtonContent = "Сохранить";
        PrimaryButtonCommand = ReactiveCommand.Create(OkButtonClickInternal);
        SecondaryButtonContent = "Отмена";
        SecondaryButtonCommand = ReactiveCommand.Create(OnClosingRequest);
    }

    public bool UserSuccessButtonPress { get; set; }

    public string ResultName 
    {
        get => _resultName;
        set
        {
            _resultName = value; 
            // Notifies ReactiveUI observers on every set, even when the value is unchanged.
            this.RaisePropertyChanged(); 
        }
    }
     
    public override string ContentTitle => "Введите новое имя контейнера";

    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.Input;

    private void OkButtonClickInternal()
    {
        // Set before OnClosingRequest so the flag is already true when closing begins.
        UserSuccessButtonPress = true; 
        OnClosingRequest();
    }
}
