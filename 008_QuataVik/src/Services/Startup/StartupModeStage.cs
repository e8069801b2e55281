/*
 * Runs the mode stage of startup. A daemon run hands the context to the daemon host service and
 * shows no window here. Any other run asks the visibility policy whether to show the main window,
 * asks the window mode policy for the mode, and then presents the window on the UI thread through
 * the scheduler.
 */
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Startup;

internal sealed class StartupModeStage : IStartupModeStage
{
  private readonly IVisibilityPolicy _visibilityPolicy;
  private readonly IWindowModePolicy _windowModePolicy;
  private readonly IDaemonHostService _daemonHostService;
  private readonly IWindowPresenter _windowPresenter;
  private readonly ILegacyScheduler _scheduler;

  public StartupModeStage(
    IVisibilityPolicy visibilityPolicy,
    IWindowModePolicy windowModePolicy,
    IDaemonHostService daemonHostService,
    IWindowPresenter windowPresenter,
    ILegacyScheduler scheduler)
  {
    _visibilityPolicy = visibilityPolicy;
    _windowModePolicy = windowModePolicy;
    _daemonHostService = daemonHostService;
    _windowPresenter = windowPresenter;
    _scheduler = scheduler;
  }

  public async Task ExecuteAsync(StartupContext context, System.Threading.CancellationToken token)
  {
    if (context.IsDaemon)
    {
      await _daemonHostService.StartAsync(context, token);
      return;
    }

    var decision = _visibilityPolicy.Decide(context);
    if (!decision.ShowWindow)
    {
      return;
    }

    var windowMode = _windowModePolicy.Decide(context);
    await _scheduler.InvokeOnUiAsync(() =>
    {
      // The reason tag is "mode:" plus the lowercased window mode name. ShowWindow is always true
      // here, because hidden decisions returned earlier.
      _windowPresenter.PresentMainWindow(context.Desktop, windowMode, decision.ShowWindow, decision.ShowInTaskbar, "mode:" + windowMode.ToString().ToLowerInvariant());
    }, token);
  }
}
