/*
 * Window for entering a token key's password: it sets a "Text" stroke on its show and hide
 * password icons and focuses the password field when opened.
 */
using System;
using Avalonia.Interactivity;
using JetBrains.Annotations;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Support;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.Token.View;

/// <summary>
/// Окно ввода пароля ключа токена
/// </summary>
[PreviewableWindow]
[UsedImplicitly]
public partial class PasswordInput : BaseMessageWindow
{
    public PasswordInput()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates both icon controls this call receives.
        this.SetCssStroke("Text", ShowPasswordIcon, HidePasswordIcon);
    }

    /// <inheritdoc />
    protected override void OnOpened(EventArgs e)
    {
        // Focus is requested once the window has opened, so the user can type the password
        // straight away.
        PasswordEdit.Focus();
    }
}
