/*
 * Abstract Avalonia window base that shows caller-supplied message content inside a content
 * control declared in its XAML.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Markup.Xaml;

namespace TA.Ui.Window.Base.View;

public abstract partial class BaseMessageWindow : BaseCustomWindow
{
    public BaseMessageWindow()
    {
        InitializeComponent(true, true);
    }

    /// <summary>
    /// Passes straight through to that control, which is only set after the constructor's
    /// InitializeComponent call.
    /// </summary>
    public object MainContent
    {
        get => BaseMessageWindowContentControl.Content;
        set => BaseMessageWindowContentControl.Content = value;
    }
}
