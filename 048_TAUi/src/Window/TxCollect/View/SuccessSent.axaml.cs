/*
 * Code-behind for a message window that loads its markup, then styles the copy icon's stroke.
 */
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Support;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TxCollect.View;

[PreviewableWindow]
public partial class SuccessSent : BaseMessageWindow
{
    public SuccessSent()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, which creates CopyIcon from the markup.
        this.SetCssStroke("Text", this.CopyIcon);
    }
}
