/*
 * Sets up the desktop application: it loads its markup, builds a tray icon model and icon, then
 * picks a server initializer for the platform and starts the agent through it.
 * OnFrameworkInitializationCompleted does this in order. The tray icon must be final before it
 * goes to the initializer, because on Linux it may be swapped for a fallback implementation. The
 * static icon property lets other code reach the tray after startup.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Helpers;
using Helpers.SystemInfo;
using Helpers.UnixTerminal;
using TA.Ui.Common.Support;
using TA.Ui.Interfaces.Icon;
using TA.Ui.InitServer;
using TA.Ui.Model;
using TA.Ui.Platform;
using TA.Ui.Platform.Base;
using TA.Ui.Platform.TrayIconCrossPlatform;
using TA.Ui.Platform.Unix.TrayIcon;

namespace TA.Ui;

public class App : Application
{    
    internal static INotifyIcon? NotifyIcon { get; set; }
    
    /// <summary>
    /// Stays null when the OS is neither Linux nor Windows, which makes startup throw.
    /// </summary>
    private ServerInitializer? _serviceAgentInitialization;

    
    /// <summary>
    /// App constructor
    /// </summary>
    public App()
    {
        Name = Constants.Global.AgentAppName;
    }

    /// <inheritdoc />
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <inheritdoc />
    public override void OnFrameworkInitializationCompleted()
    {
        // Null under a non-desktop lifetime; then shutdown logging and the Linux main window are
        // skipped.
        var classicDesktop = ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
        if (classicDesktop is not null)
        {
            classicDesktop.ShutdownRequested += LogShutdownRequested;
        }
        // Initialize trayicon for appropriate OS

        NotifyIconInitParams notifyIconInitParams = new()
        {
            IconPath = "/Assets/taAvaloniaSupport.ico",
        };

        TrayIconModelInternal trayIconViewModel = new(notifyIconInitParams);
        NotifyIcon = new TrayIconAvalonia(trayIconViewModel);
        DataContext = NotifyIcon;
        if (OsTypeHelper.IsLinux())
        {
            if (classicDesktop is not null)
            {
                classicDesktop.MainWindow = new MainWindow();
                // Posting defers the close until the UI thread runs its queued work, after this
                // method has returned.
                Dispatcher.UIThread.Post(() =>
                {
                    classicDesktop.MainWindow.Close();
                });
            }

            #region Проверка наличия интерфейса
            // Asks the D-Bus daemon for its registered service names; the output is lowercased
            // first, so the match below ignores case.
            TerminalOutput result = TerminalAdapter.GetCommandResultTrimmed("dbus-send --print-reply --dest=org.freedesktop.DBus  /org/freedesktop/DBus org.freedesktop.DBus.ListNames");
            if (!result.StdOut.ToLower().Contains("org.kde.statusnotifierwatcher"))
            {
                LoggerHelper.LogInfo("Данная версия Linux не поддерживает интерфейс DBus org.kde.StatusNotifierWatcher. Производим фоллбэк на старую реализацию.");
                // Only NotifyIcon is replaced here; DataContext still refers to the first icon.
                NotifyIcon = new LinuxNotifyIconETO(trayIconViewModel);
            }
            #endregion
            _serviceAgentInitialization = new Platform.Unix.ServiceAgentInitialization(NotifyIcon);
        }

        if (OsTypeHelper.IsWindows())
        {
            _serviceAgentInitialization = new Platform.Win.ServiceAgentInitialization(NotifyIcon);

        }

        if (_serviceAgentInitialization == null)
        {
            throw new Exception("Невозможно запустить агент на данной системе.");
        }

        // Runs once, after NotifyIcon holds its final value for this platform.
        _serviceAgentInitialization.TryStartServerAgent();
    }

    /// <summary>
    /// Log the shutdown request source.
    /// </summary>
    private void LogShutdownRequested(object? sender, ShutdownRequestedEventArgs e)
    {
        LoggerHelper.LogInfo("Запрошено завершение работы Garnetix Агента извне.");
    }
}
