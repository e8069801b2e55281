/*
 * Message window whose layout is loaded from its XAML markup in the constructor; the class
 * attribute names three view-model types for previewing it.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Diagnostics.CodeAnalysis;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;
using TA.Ui.Window.CryptoPro.ViewModel;
using TA.Ui.Window.Token.ViewModel;

namespace TA.Ui.Window.Common.View;

[PreviewableWindow(typeof(LicenseWillExpireSoon), typeof(LicenseExpired), typeof(TokenLocked))]
public partial class Instruction : BaseMessageWindow
{
    public Instruction() { InitializeComponent(); }
}
