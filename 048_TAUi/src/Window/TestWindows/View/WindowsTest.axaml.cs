using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TestWindows.View;

public class WindowsTest:BaseCustomWindow
{
    public WindowsTest()
    {
        InitializeComponent();

    }
    /// <summary>
    /// Hides the base InitializeComponent; the paired XAML loads only when loadXaml is true.
    /// </summary>
    public new void InitializeComponent(bool loadXaml =true,bool attachDevTools=true) 
      {
          if (loadXaml)
          {
              AvaloniaXamlLoader.Load(this);
          }
      }
}
