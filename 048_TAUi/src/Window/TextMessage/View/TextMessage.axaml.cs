using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TA.Ui.Window.Base.View;
using Avalonia.Input;
using System.Reactive.Disposables;

namespace TA.Ui.Window.TextMessage.View;

public class TextMessage : BaseMessageWindow
{
    public TextMessage()
    {
        // Loads the XAML that puts the bound, wrapping message text into MainContent; without this
        // call the window shows no message.
        InitializeComponent();
    }

    [ExcludeFromCodeCoverage]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated code")]
    [global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.5.0")]
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {

        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
