using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.Ui.Platform.Base;
using TA.Ui.Support;

namespace TA.Ui.Platform.Unix;

/// <summary>
/// Linux UI operations: notifications take the screen size from Avalonia (or xrandr), not the taskbar.
/// </summary>
public class UnixUiOperation : UiOperation
{
    public UnixUiOperation(ILogger<UnixUiOperation> logger) : base(logger)
    {
    }

    public override bool ShouldCalculateTaskBar => false;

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
