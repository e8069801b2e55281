using Avalonia.Controls;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Window.Base.View;

namespace TA.Ui.Window.TxCollect.View;

[PreviewableWindow]
public partial class SendProcess : BaseMessageWindow
{
#if DEBUG
    public SendProcess() : base()
    {
        InitializeComponent(true, false);
    }
#else
    public SendProcess()
    {
        InitializeComponent(true, false);
    }
#endif

    protected override async void OnOpened(System.EventArgs e)
    {
        base.OnOpened(e);
        if (this.DataContext is ViewModel.SendProcess s)
        {
            await s.StartLoadingAsync();
        }
    }
}
