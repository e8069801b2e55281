/*
 * Shows or hides the single main window for a given mode, always on the UI thread. It gets the
 * window shell from the factory and applies the mode. It then either makes the window the
 * application's main window and reveals it through the visibility service, or hides it if it is
 * visible.
 */
using System.Diagnostics;
using System.IO.Compression;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using QuataVik.Component;
using NLog;
using QuataVik.Services.Silver.Abstractions;
using QuataVik.Services.Silver;
using QuataVik.Services.Silver.Models;
using QuataVik.Services.Silver.Workflow;
using QuataVik.Services.Silver.Modules;
using System.Text.Json;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Desktop.Interop;
using QuataVik.Services.Ext;
using QuataVik.Services.Logging;
using QuataVik.Services.Silver.Runtime;

namespace QuataVik.Services.Startup;

/// <summary>
/// Central presenter for deterministic main-window show/hide behavior.
/// </summary>
internal sealed class WindowPresenter : IWindowPresenter
{
  private readonly IMainWindowFactory _mainWindowFactory;
  private readonly IUiVisibilityService _uiVisibility;
  private readonly ILegacyScheduler _scheduler;
  private readonly FastLog _logger = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

  public WindowPresenter(
    IMainWindowFactory mainWindowFactory,
    IUiVisibilityService uiVisibility,
    ILegacyScheduler scheduler)
  {
    _mainWindowFactory = mainWindowFactory;
    _uiVisibility = uiVisibility;
    _scheduler = scheduler;
  }

  public void PresentMainWindow(
    IClassicDesktopStyleApplicationLifetime desktop,
    AppWindowMode mode,
    bool showWindow,
    bool showInTaskbar,
    string reason)
  {
    // Off the UI thread, the call re-posts itself with the same arguments and returns at once, so
    // the window change happens later.
    if (!_scheduler.IsUiThread)
    {
      _scheduler.PostToUi(() => PresentMainWindow(desktop, mode, showWindow, showInTaskbar, reason));
      return;
    }

    IMainWindowShell shell = _mainWindowFactory.GetOrCreate(desktop);
    // The mode is applied whether the window is being shown or hidden.
    shell.SetMode(mode);
    Window window = shell.Window;

    if (showWindow)
    {
      // MainWindow is reassigned only when it points to a different window.
      if (!ReferenceEquals(desktop.MainWindow, window))
      {
        desktop.MainWindow = window;
      }

      _uiVisibility.Reveal(window, showInTaskbar, reason);
      _logger.Debug("ui.mainwindow.shown mode={Mode} reason={Reason} taskbar={ShowInTaskbar}",
        mode, reason, showInTaskbar);
      return;
    }

    // Hiding keeps the window alive, and an already hidden window is left alone with nothing
    // logged.
    if (window.IsVisible)
    {
      window.Hide();
      _logger.Debug("ui.mainwindow.hidden mode={Mode} reason={Reason}", mode, reason);
    }
  }
}
