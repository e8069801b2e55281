using Avalonia.Controls;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TxCollect.View;

[PreviewableWindow]
public partial class SelectDataToSend : BaseMessageWindow
{
#if DEBUG
    public SelectDataToSend() : base()
    {
        InitializeComponent(true, false);
    }
#else
    public SelectDataToSend()
    {
        InitializeComponent(true, false);
    }
#endif
}
