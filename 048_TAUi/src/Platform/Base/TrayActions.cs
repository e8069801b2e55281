using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Ui.Interfaces;
using TA.Ui.Support;

namespace TA.Ui.Platform.Base;

/// <summary>
/// The tray menu's actions: settings and help groups, the developer preview list and exit.
/// </summary>
public abstract class TrayActions : ITrayActions
{
    protected readonly ILogger Logger;
    protected readonly IServiceProvider ServiceProvider;
    protected readonly IUiOperation UiOperation;

    protected TrayActions(
        ILogger logger,
        ITraySettingsActions traySettingsActions,
        ITrayHelpActions trayHelpActions,
        IServiceProvider serviceProvider,
        IUiOperation uiOperation)
    {
        Logger = logger;
        SettingsActions = traySettingsActions;
        HelpActions = trayHelpActions;
        ServiceProvider = serviceProvider;
        UiOperation = uiOperation;
    }

    public ITraySettingsActions SettingsActions { get; }

    public ITrayHelpActions HelpActions { get; }

    /// <summary>
    /// Opens the list of the windows marked for preview.
    /// </summary>
    public async void TestWindows()
    {
        try
        {
            Logger.LogInformation("Открываем список тестовых окон");
            await UiOperation.ShowWindowWrapper(async () =>
            {
                var window = new Window.TestWindows.View.WindowsTest
                {
                    DataContext = ActivatorUtilities.CreateInstance<Window.TestWindows.ViewModel.WindowsTest>(ServiceProvider)
                };
                window.AddCloseEvent();
                await window.ShowDialog();
            });
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ошибка при открытии тестовых окон");
        }
    }

    /// <summary>
    /// Ends the program: the UI loop stops and Program.Main returns.
    /// </summary>
    public void CloseApp()
    {
        Logger.LogInformation("Пользователь завершает работу агента из меню");
        Dispatcher.UIThread.Post(() =>
        {
            App.NotifyIcon?.Remove();
            (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
        });
    }
}
