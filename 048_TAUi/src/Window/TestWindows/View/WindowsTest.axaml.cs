/*
 * A test window built on BaseCustomWindow whose constructor only loads its XAML-declared content.
 */
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TestWindows.View;

public partial class WindowsTest : BaseCustomWindow
{
    public WindowsTest()
    {
        // Builds the controls declared in the paired markup file.
        InitializeComponent();

    }
}
