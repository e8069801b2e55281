using Avalonia.Controls;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;
using QuataVik.Services.UI;

namespace QuataVik.Views;

/// <summary>
/// The app's main window: the legacy command host (<see cref="MainForm"/>) showing
/// <see cref="MainView"/>, whose layout the mode controller switches between the interactive and
/// the daemon set.
/// </summary>
public class MainWindow : MainForm, IMainWindowShell
{
    private readonly IMainWindowModeController _modeController;
    private readonly ILegacySessionRuntimeState? _sessionState;

    internal MainWindow(IMainWindowModeController modeController, MainFormDependencies dependencies)
        : base(dependencies)
    {
        _modeController = modeController;
        _sessionState = dependencies?.Core?.LegacySessionRuntimeState;
        Title = "Torterex Propojka";
        Icon = new WindowIcon(Avalonia.Platform.AssetLoader.Open(new Uri("avares://QuataVik/Assets/favicon.ico")));
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        CanResize = false;
        _modeController.Initialize(this, WindowDecorations, ExtendClientAreaToDecorationsHint);
        var mainView = new MainView();
        Content = mainView;
        _modeController.AttachMainView(mainView);
    }

    public Window Window => this;

    public AppWindowMode CurrentMode => _modeController.CurrentMode;

    public void SetMode(AppWindowMode mode) => _modeController.SetMode(mode);

    void IMainWindowShell.StartInit() => StartInit();

    public async Task<bool> WaitForLegacyReadinessAsync(CancellationToken token)
    {
        if (_sessionState is null)
        {
            return false;
        }

        try
        {
            return await _sessionState.WaitForInitAsync().WaitAsync(token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    /// <summary>
    /// Under the daemon closing the window hides it, and the tray's "open window" shows it again (a
    /// closed window cannot be shown again). The quit shuts the program down, which still closes it.
    /// </summary>
    protected override void OnClosing(WindowClosingEventArgs e)
    {
        if (e.CloseReason == WindowCloseReason.WindowClosing && App.Current?.IsDaemon == true)
        {
            e.Cancel = true;
            Hide();
        }

        base.OnClosing(e);
    }

    /// <summary>Shows the test functions in the daemon host (the diagnostics command).</summary>
    internal void OpenDiagnosticsView() => _modeController.TryOpenDiagnosticsView();
}
