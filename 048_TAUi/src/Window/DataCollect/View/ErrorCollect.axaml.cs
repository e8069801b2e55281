using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.DataCollect.View;

[PreviewableWindow]
public partial class ErrorCollect : BaseMessageWindow
{
    public ErrorCollect()
    {
        this.InitializeComponent();
    }
}
