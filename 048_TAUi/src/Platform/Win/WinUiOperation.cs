using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.Ui.Platform.Base;
using TA.Ui.Support;

namespace TA.Ui.Platform.Win;

/// <summary>
/// Windows UI operations: notifications are placed over the taskbar's working area.
/// </summary>
public class WinUiOperation : UiOperation
{
    public WinUiOperation(ILogger<WinUiOperation> logger) : base(logger)
    {
    }

    public override bool ShouldCalculateTaskBar => true;

    public override async Task ShowMasterAgentUnavailableErrorWindow()
    {
        Logger.LogInformation("Открываем окно недоступности мастер-агента");
        await ShowWindowWrapper(async () =>
        {
            var window = new Window.MasterAgentIntegration.View.UnavailableError
            {
                DataContext = new Window.MasterAgentIntegration.ViewModel.UnavailableError()
            };
            window.AddCloseEvent();
            await window.ShowDialog();
        });
    }
}
