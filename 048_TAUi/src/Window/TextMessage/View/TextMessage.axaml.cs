/*
 * Code-behind for a message window built on BaseMessageWindow; its constructor only loads the
 * window's XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TA.Ui.Window.Base.View;
using Avalonia.Input;
using System.Reactive.Disposables;

namespace TA.Ui.Window.TextMessage.View;

public partial class TextMessage : BaseMessageWindow
{
    public TextMessage()
    {
        // Loads the XAML markup; controls declared there exist only after this call.
        InitializeComponent();
    }
}
