using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.DataCollect.View;

[PreviewableWindow]
public class SuccessCollect : BaseMessageWindow
{
    public SuccessCollect()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Initialize the component by loading XAML from a file.
    /// </summary>
    /// <remarks>
    /// This method loads the XAML associated with this control instance from a file. Note that it is NOT loaded during the constructor.
    /// You will need to call this method in your constructor after <see cref="IComponentConnector.InitializeComponent"/> is called.
    /// </remarks>
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.5.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
