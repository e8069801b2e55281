/*
 * Password prompt view model that closes with a result the caller reads afterwards. Confirm closes
 * only when ResultPassword is non-empty and sets UserSuccessButtonPress. Cancel, and closing the
 * window, clear the password and close. A separate command switches between masked and plain
 * display by changing the mask character, the font size and IsPasswordShow together.
 */
using System.Reactive;
using ReactiveUI;
using TA.Ui.Window.Base.Model;
using TA.Ui.Window.Base.ViewModel;

namespace TA.Ui.Window.Token.ViewModel;

public class PasswordInput : BaseMessageWindow
{
    /// <summary>
    /// Mask character used while the password is hidden; toggling back to hidden restores it.
    /// </summary>
    private const string DefaultPasswordChar = "\u25cf";
    private const double SizeOfHiddenSymbols = 12;
    private const int SizeOfOpenSymbols = 16;
    private bool _showPassword;
    /// <summary>
    /// Null until the view sets ResultPassword; OkButtonClickCommand treats null the same as empty.
    /// </summary>
    private string _password = null!;
    private int _maxPasswordLength;
    /// <summary>
    /// These initial values match the hidden state, because _showPassword starts false.
    /// </summary>
    private string _passwordChar = DefaultPasswordChar;
    private double _passwordBoxFontSize = SizeOfHiddenSymbols;

    public override BaseMessageOverlayIcon OverlayIcon => BaseMessageOverlayIcon.KeyInfo;

    public override string ContentTitle => "Введите пароль";

    public string SupportText { get; set; } = null!;

    public string InputTryLeftText { get; set; } = null!;

    public bool ShowInputTryLeft { get; set; }

    /// <summary>
    /// Stays false after a cancel, so a caller can tell a confirmed password from an empty one
    /// returned by cancel.
    /// </summary>
    public bool UserSuccessButtonPress { get; private set; }

    public string ResultPassword
    {
        // Raises change notification so the bound view also sees the value cleared by
        // CancelButtonClickCommand.
        get => _password;
        set
        {
            _password = value;
            this.RaisePropertyChanged();
        }
    }

    public string PasswordChar
    {
        get => _passwordChar;
        set
        {
            _passwordChar = value;
            this.RaisePropertyChanged();
        }
    }

    public double PasswordBoxFontSize
    {
        get => _passwordBoxFontSize;
        set
        {
            _passwordBoxFontSize = value;
            this.RaisePropertyChanged();
        }
    }

    public bool IsPasswordShow
    {
        get => _showPassword;
        set
        {
            _showPassword = value;
            this.RaisePropertyChanged();
        }
    }

    public int MaxPasswordLength
    {
        get => _maxPasswordLength;
        set
        {
            _maxPasswordLength = value;
            this.RaisePropertyChanged();
        }
    }

    public ReactiveCommand<Unit, Unit> PasswordVisibleClicker { get; }

    public PasswordInput()
    {
        PasswordVisibleClicker = ReactiveCommand.Create(PasswordVisibleClickerCommand);

        PrimaryButtonContent = "Подтвердить";
        PrimaryButtonCommand = ReactiveCommand.Create(OkButtonClickCommand);

        // One command instance serves both the Cancel button and the window close, so both paths
        // clear the password.
        var closeWindowCommand = ReactiveCommand.Create(CancelButtonClickCommand);
        SecondaryButtonContent = "Отмена";
        SecondaryButtonCommand = closeWindowCommand;
        CloseWindowCommand = closeWindowCommand;
    }

    public void OkButtonClickCommand()
    {
        // An empty or null password leaves the dialog open and UserSuccessButtonPress false.
        if (string.IsNullOrEmpty(ResultPassword))
        {
            return;
        }

        UserSuccessButtonPress = true;
        OnClosingRequest();
    }

    public void CancelButtonClickCommand()
    {
        ResultPassword = string.Empty; //back empty password if cancel
        OnClosingRequest();
    }

    public virtual void PasswordVisibleClickerCommand()
    {
        // Reads the field, but each change goes through its property so change notification fires
        // for all three values.
        if (_showPassword)
        {
            IsPasswordShow = false;
            PasswordChar = DefaultPasswordChar;
            PasswordBoxFontSize = SizeOfHiddenSymbols;
        }
        else
        {
            IsPasswordShow = true;
            // An empty string is used as the character while the password is visible.
            PasswordChar = string.Empty;
            PasswordBoxFontSize = SizeOfOpenSymbols;
        }
    }
}
