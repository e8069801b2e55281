using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.LoggingProvider;
using TA.Ui.Common.Constants;
using TA.Ui.Interfaces;
using TA.Ui.Model;
using TA.Ui.Platform.Base;

namespace AgentStart.Tests;

public class TrayMenuTests
{
    private sealed class Actions : ITrayActions
    {
        public int Closed;
        public int TestWindowsOpened;
        public ITraySettingsActions SettingsActions => null;
        public ITrayHelpActions HelpActions => null;
        public void TestWindows() => TestWindowsOpened++;
        public void CloseApp() => Closed++;
    }

    private sealed class LogProvider : IAgentLogProvider
    {
        public bool ExtendedLogging { get; private set; }
        public LogLevel GetLogLevelForType(Type type) => LogLevel.Information;
        public LogLevel GetLogLevelForType(string type) => LogLevel.Information;
        public void SwitchGlobalLogLevel() => ExtendedLogging = !ExtendedLogging;
        public void AddUserNamesToTargetPaths(string agentVersion) { }
        public string GetCurrentLogDir() => "";
    }

    private static (TrayIconModelInternal model, Actions actions) ModelWithServices()
    {
        var actions = new Actions();
        var provider = new ServiceCollection()
            .AddSingleton<ITrayActions>(actions)
            .AddSingleton<IAgentLogProvider>(new LogProvider())
            .BuildServiceProvider();
        var model = new TrayIconModelInternal(new NotifyIconInitParams());
        model.InitServiceCollection(provider);
        return (model, actions);
    }

    private static TrayIconMenuElement Find(IEnumerable<TrayIconMenuElement> items, string header) =>
        items.SelectMany(i => new[] { i }.Concat(i.Children ?? new List<TrayIconMenuElement>()))
             .First(i => i.Header == header);

    [Fact]
    public void Version_item_shows_the_terminal_mode_with_the_master_version_then_the_normal_mode()
    {
        var (model, _) = ModelWithServices();
        TrayIconMenuElement version = model.Menu[1];

        model.AppendModeInfo(true, "2.5.1");
        // The agent's version, the one GetVersion answers.
        Assert.Equal($"Версия: {TA.Services.AgentActualVersion.Version}{Environment.NewLine}Режим: {Environment.NewLine}Терминальный : 2.5.1", version.Header);

        // An empty master version does not overwrite the known one, and normal mode drops it.
        model.AppendModeInfo(false, "");
        Assert.Equal($"{ContextItemsInfo.ToolTipVersionText}{Environment.NewLine}Режим: обычный", version.Header);
    }

    [Fact]
    public async Task Extended_logging_item_is_enabled_by_the_services_and_switches_the_level()
    {
        var (model, _) = ModelWithServices();
        TrayIconMenuElement logging = Find(model.Menu, ContextItemsInfo.ContextMenuEnableExtendedLogging);
        Assert.True(logging.IsEnabled);

        await logging.OnClick!.Execute();

        Assert.Equal(ContextItemsInfo.ContextMenuDisableExtendedLogging, logging.Header);
    }

    [Fact]
    public async Task Exit_ends_the_program_through_the_tray_actions()
    {
        var (model, actions) = ModelWithServices();

        await Find(model.Menu, new NotifyIconInitParams().ToolTipExit).OnClick!.Execute();

        Assert.Equal(1, actions.Closed);
    }
}

public class TestWindowsItemTests
{
    [Fact]
    public void Test_windows_item_shows_only_with_EnableTestWindows()
    {
        string header = new NotifyIconInitParams().ToolTipTestWindows;
        try
        {
            TA.Ui.Common.Support.ConsoleArgs.EnableTestWindows = false;
            Assert.False(new TrayIconModelInternal(new NotifyIconInitParams()).Menu.Single(i => i.Header == header).IsVisible);

            TA.Ui.Common.Support.ConsoleArgs.EnableTestWindows = true;
            Assert.True(new TrayIconModelInternal(new NotifyIconInitParams()).Menu.Single(i => i.Header == header).IsVisible);
        }
        finally
        {
            TA.Ui.Common.Support.ConsoleArgs.EnableTestWindows = false;
        }
    }
}
