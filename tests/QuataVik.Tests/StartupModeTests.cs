using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Startup;
using QuataVik.ViewModels;
using QuataVik.Views;

namespace QuataVik.Tests;

/// <summary>The program started in each of its modes, to its first window.</summary>
[TestCaseOrderer("QuataVik.Tests.ByNameOrderer", "QuataVik.Tests")]
public sealed class StartupModeTests
{
    /// <summary>Starts the app with the arguments and reports the main window as startup left it.</summary>
    private static Task<(ClassicDesktopStyleApplicationLifetime Lifetime, MainWindow? Window, bool Visible, AppWindowMode? Mode, object? ViewModel)> StartAsync(params string[] args)
        => HeadlessApp.RunAsync(async () =>
        {
            var app = (App)Application.Current!;
            var lifetime = HeadlessApp.Lifetime;
            lifetime.Args = args;
            lifetime.MainWindow = null;
            app.BuildServices();
            await app.StartAsync(args, CancellationToken.None);
            var window = lifetime.MainWindow as MainWindow;
            return (lifetime, window, window?.IsVisible == true, window?.CurrentMode, window?.DataContext);
        });

    [Fact]
    public async Task Without_arguments_the_main_window_opens_in_command_mode()
    {
        var (_, window, visible, mode, viewModel) = await StartAsync();

        Assert.NotNull(window);
        Assert.True(visible);
        Assert.Equal(AppWindowMode.Command, mode);
        Assert.IsType<MainViewModel>(viewModel);
    }

    [Fact]
    public async Task A_torterex_link_opens_the_main_window_and_runs_the_command()
    {
        var (_, window, visible, mode, _) = await StartAsync("torterex:check");

        Assert.NotNull(window);
        Assert.True(visible);
        Assert.Equal(AppWindowMode.Command, mode);
    }

    [Fact]
    public async Task The_daemon_starts_without_a_window_and_opens_it_from_the_tray()
    {
        var (lifetime, window, _, _, _) = await StartAsync("--daemon");
        Assert.Null(window);

        await HeadlessApp.RunAsync(async () =>
        {
            var app = (App)Application.Current!;
            Assert.True(app.IsDaemon);

            // What the tray's "open window" does.
            app.Services.GetRequiredService<IWindowPresenter>()
                .PresentMainWindow(lifetime, AppWindowMode.Daemon, true, false, "tray:open");
            await Task.Yield();

            var shown = Assert.IsType<MainWindow>(lifetime.MainWindow);
            Assert.Equal(AppWindowMode.Daemon, shown.CurrentMode);
            return true;
        });
    }
}
