using Avalonia.Controls;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TxCollect.View;

[PreviewableWindow]
public partial class ProxyServerSettingsError : BaseMessageWindow
{
#if DEBUG
    public ProxyServerSettingsError() : base()
    {
        InitializeComponent(true, false);
    }
#else
    public ProxyServerSettingsError()
    {
        InitializeComponent(true, false);
    }
#endif
}
