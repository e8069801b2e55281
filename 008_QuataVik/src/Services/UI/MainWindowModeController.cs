/*
 * Switches the main panel between a daemon content host and the certificate-selection and log
 * controls, depending on the current mode and whether an update is running. Initialize stores the
 * window and its default decorations, and AttachMainView collects the header, updater, certificate
 * and log controls and finds the panel. SetMode and ApplyUpdateDecorations end in
 * ApplyModeVisuals, which only edits the panel's children, so nothing changes on screen until a
 * panel is attached.
 */
using Avalonia.Controls;
using System.Collections.Generic;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Startup;
using QuataVik.Views;

namespace QuataVik.Services.UI;

internal sealed class MainWindowModeController : IMainWindowModeController
{
    private readonly FastLog _logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    private readonly IViewFactory _viewFactory;
    private readonly IAppSettings _appSettings;
    private readonly IUpdateFeedSettings _updateFeedSettings;
    private readonly IUpdaterService _updaterService;
    private readonly IProcessRunner _processRunner;
    private readonly IQuitService _quitService;
    private readonly IUiVisibilityService _uiVisibility;
    private readonly ILegacyScheduler _scheduler;
    private Window? _window;
    private Panel? _mainPanel;
    private DaemonContentHost? _daemonHost;
    private MainViewHeaderControl? _headerControl;
    private UpdaterControl? _updaterControl;
    private SelectCertificatesControl? _selectCertificatesControl;
    private LogControl? _logControl;
    private AppWindowMode _mode;
    /// <summary>
    /// While true, the daemon layout is suppressed and the certificate and log controls stay shown.
    /// </summary>
    private bool _isUpdating;
    private WindowDecorations _defaultDecorations;
    private bool _defaultExtendClientAreaToDecorationsHint;

    public MainWindowModeController(
        IViewFactory viewFactory,
        IAppSettings appSettings,
        IUpdateFeedSettings updateFeedSettings,
        IUpdaterService updaterService,
        IProcessRunner processRunner,
        IQuitService quitService,
        IUiVisibilityService uiVisibility,
        ILegacyScheduler scheduler)
    {
        _viewFactory = viewFactory;
        _appSettings = appSettings;
        _updateFeedSettings = updateFeedSettings;
        _updaterService = updaterService;
        _processRunner = processRunner;
        _quitService = quitService;
        _uiVisibility = uiVisibility;
        _scheduler = scheduler;
    }

    public AppWindowMode CurrentMode => _mode;

    public void Initialize(Window window, WindowDecorations defaultDecorations, bool defaultExtendClientAreaToDecorationsHint)
    {
        _window = window;
        _defaultDecorations = defaultDecorations;
        _defaultExtendClientAreaToDecorationsHint = defaultExtendClientAreaToDecorationsHint;
    }

    public void AttachMainView(MainView mainView)
    {
        // Attaches only once a panel has been found; if the first attempt found none, a later call
        // retries.
        if (_mainPanel is not null) return;

        _headerControl = mainView.GetControl<MainViewHeaderControl>("MainViewHeaderControl");
        _headerControl?.Initialize(_uiVisibility, _appSettings, _updateFeedSettings, _updaterService, _quitService);
        _headerControl?.SetProcessRunner(_processRunner);
        _updaterControl = mainView.GetControl<UpdaterControl>(nameof(UpdaterControl));
        _selectCertificatesControl = mainView.GetControl<SelectCertificatesControl>(nameof(SelectCertificatesControl));
        _logControl = mainView.GetControl<LogControl>(nameof(LogControl));
        // Without a panel named MainContentPanel, the header's parent is used if it is a Panel.
        _mainPanel = mainView.GetControl<Panel>("MainContentPanel") ?? _headerControl?.Parent as Panel;

        if (_mainPanel is not null)
        {
            // One host is reused across attach attempts; it exists only when a panel was found,
            // and TryOpenDiagnosticsView relies on that.
            _daemonHost ??= new DaemonContentHost(_viewFactory);
            _logger.Debug("ui.mainwindow.content-ready mode={Mode}", _mode);
        }

        ApplyModeVisuals();
    }

    public void SetMode(AppWindowMode mode)
    {
        if (!_scheduler.IsUiThread)
        {
            // Calls from other threads re-enter on the UI thread, so _mode is only written there.
            _scheduler.PostToUi(() => SetMode(mode));
            return;
        }

        if (_mode == mode) return;
        _mode = mode;
        // Before a view is attached the mode is still recorded; the posted ApplyModeVisuals
        // returns early if the panel is still missing, and AttachMainView applies the mode later.
        if (_mainPanel is null)
        {
            _scheduler.PostToUi(ApplyModeVisuals);
            return;
        }

        ApplyModeVisuals();
    }

    public void ApplyUpdateDecorations(bool isUpdating)
    {
        // The flag is kept even without a window, so later layout passes still honour it.
        _isUpdating = isUpdating;
        if (_window is null)
        {
            return;
        }

        // Keep muñón: durante update seguimos sin titlebar.
        _window.WindowDecorations = _defaultDecorations;
        _window.ExtendClientAreaToDecorationsHint = _defaultExtendClientAreaToDecorationsHint;
        // Layout runs again because _isUpdating decides whether daemon mode may replace the normal
        // controls.
        ApplyModeVisuals();
    }

    public bool TryOpenDiagnosticsView()
    {
        if (!_scheduler.IsUiThread)
        {
            // Off the UI thread this returns false at once, and the posted call's result is
            // discarded.
            _scheduler.PostToUi(() => TryOpenDiagnosticsView());
            return false;
        }

        // Switching to daemon mode first lets ApplyModeVisuals insert the host, unless an update
        // is running.
        SetMode(AppWindowMode.Daemon);

        if (_daemonHost is null) return false;
        _daemonHost.Show(_viewFactory.Create<TestFunctionsView>());
        return true;
    }

    private void ApplyModeVisuals()
    {
        if (_mainPanel is null)
            return;

        // In the daemon layout, the certificate and log controls are removed and the host is
        // inserted directly after the header.
        if (_mode == AppWindowMode.Daemon && !_isUpdating)
        {
            if (_selectCertificatesControl is not null && _mainPanel.Children.Contains(_selectCertificatesControl))
                _mainPanel.Children.Remove(_selectCertificatesControl);
            if (_logControl is not null && _mainPanel.Children.Contains(_logControl))
                _mainPanel.Children.Remove(_logControl);

            if (_daemonHost is not null && !_mainPanel.Children.Contains(_daemonHost))
            {
                if (_headerControl is not null)
                {
                    // IndexOf gives -1 when the header is not a child, so the host then goes to
                    // index 0; with the header at 0 it goes to 1.
                    var headerIndex = _mainPanel.Children.IndexOf(_headerControl);
                    _mainPanel.Children.Insert(headerIndex + 1, _daemonHost);
                }
                else
                {
                    _mainPanel.Children.Insert(0, _daemonHost);
                }
            }
        }
        else
        {
            // The normal layout drops the host and restores missing controls in the order header,
            // updater, certificates, log.
            if (_daemonHost is not null && _mainPanel.Children.Contains(_daemonHost))
                _mainPanel.Children.Remove(_daemonHost);

            if (_selectCertificatesControl is not null && !_mainPanel.Children.Contains(_selectCertificatesControl))
            {
                // Certificates go after the updater, else after the header, else first; a control
                // absent from the panel gives -1 + 1 = 0.
                var anchorIndex = _updaterControl is not null
                    ? _mainPanel.Children.IndexOf(_updaterControl) + 1
                    : _headerControl is not null
                        ? _mainPanel.Children.IndexOf(_headerControl) + 1
                        : 0;

                _mainPanel.Children.Insert(anchorIndex, _selectCertificatesControl);
            }

            if (_logControl is not null && !_mainPanel.Children.Contains(_logControl))
            {
                // Example: with the header at 0 and the updater at 1, certificates go to 2 and the
                // log to 3.
                var anchorIndex = _selectCertificatesControl is not null && _mainPanel.Children.Contains(_selectCertificatesControl)
                    ? _mainPanel.Children.IndexOf(_selectCertificatesControl) + 1
                    : _updaterControl is not null
                        ? _mainPanel.Children.IndexOf(_updaterControl) + 1
                        : 0;

                _mainPanel.Children.Insert(anchorIndex, _logControl);
            }
        }
    }
}
