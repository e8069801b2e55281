using System.IO.Compression;
using System.Net;
using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.Proxy;
using TA.Services.Interfaces.Proxy.Models;
using TA.Ui.Interfaces;
using TA.Ui.Model;
using TA.Ui.Platform.Base;
using TA.Ui.Platform.Unix;
using TxCollectorApi;
using Window = Avalonia.Controls.Window;

namespace AgentStart.Tests;

/// <summary>
/// The tray's Help items run in the started agent: the archive goes to the folder the user picks,
/// the service data to the TxCollector API stand-in named by TxCollectorDesktopSettings:ApiBaseAddress.
/// </summary>
public class TrayHelpTests : IAsyncLifetime
{
    private sealed class PickedFolder(ILogger<UnixUiOperation> logger) : UnixUiOperation(logger)
    {
        public static string Folder;
        public override Task<string> SelectDirectoryByUser(string description) => Task.FromResult(Folder);
    }

    private sealed class ClosedProxy : IInitialProxy
    {
        public ProxySettings RawSettings => new() { Address = new Uri($"http://127.0.0.1:{ClosedPort}") };
        public Lazy<IWebProxy> LazyWebProxy => new(() => new WebProxy(RawSettings.Address));
    }

    private const int ClosedPort = 19101;
    private readonly string _data = Directory.CreateTempSubdirectory("txcollector-").FullName;
    private readonly List<Window> _opened = new();
    private WebApplication _api;
    private string _apiAddress;
    private IDisposable _openedHandler;

    public async Task InitializeAsync()
    {
        _openedHandler = Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => _opened.Add(w));
        _api = TxCollectorApiServer.Build(["--urls", "http://127.0.0.1:0", "--DataFolder", _data]);
        await _api.StartAsync();
        _apiAddress = _api.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    }

    public async Task DisposeAsync()
    {
        _openedHandler.Dispose();
        foreach (var window in _opened) window.Close();
        await _api.DisposeAsync();
        Directory.Delete(_data, true);
    }

    /// <summary>
    /// Starts the agent's server as Program does and clicks the Help item through the tray menu.
    /// </summary>
    private async Task<ServiceAgentInitialization> ClickHelpItem(Func<NotifyIconInitParams, string> item, string apiAddress, Action<IServiceCollection> more = null)
    {
        var icon = new HostTests.Icon();
        var server = new ServiceAgentInitialization(icon);
        server.InitializeServices += s => s.AddSingleton<IUiOperation, PickedFolder>();
        if (more != null) server.InitializeServices += more;
        await server.TryStartServerAgent($"--TxCollectorDesktopSettings:ApiBaseAddress={apiAddress}");

        var model = new TrayIconModelInternal(new NotifyIconInitParams());
        model.InitServiceCollection(icon.Provider);
        string header = item(new NotifyIconInitParams());
        await model.Menu.SelectMany(i => i.Children ?? new()).Single(i => i.Header == header).OnClick!.Execute();
        return server;
    }

    private async Task<T> Opened<T>() where T : Window
    {
        for (int i = 0; i < 600 && !_opened.OfType<T>().Any(w => w.IsVisible); i++)
            await Task.Delay(50);
        return _opened.OfType<T>().First(w => w.IsVisible);
    }

    [AvaloniaFact]
    public async Task Send_service_data_uploads_to_the_collector_and_shows_the_diagnostic_number()
    {
        var server = await ClickHelpItem(p => p.ToolTipSendServiceData, _apiAddress);
        try
        {
            var window = await Opened<TA.Ui.Window.TxCollect.View.SuccessSent>();
            string number = ((TA.Ui.Window.TxCollect.ViewModel.SuccessSent)window.DataContext!).DiagNumber;

            string dir = Path.Combine(_data, number);
            Assert.True(File.Exists(Path.Combine(dir, "pc.json")));
            Assert.True(File.Exists(Path.Combine(dir, "files", "BelsaNia.Log.zip")));
            await ((TA.Ui.Window.TxCollect.ViewModel.SuccessSent)window.DataContext).PrimaryButtonCommand.Execute();
            Assert.False(window.IsVisible);
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }

    [AvaloniaFact]
    public async Task Build_archive_asks_again_for_an_unusable_folder_and_writes_the_collected_data_to_the_chosen_one()
    {
        string folder = Directory.CreateTempSubdirectory("archive-").FullName;
        PickedFolder.Folder = Path.Combine(folder, "missing");
        var server = await ClickHelpItem(p => p.ToolTipPrepareArchiveWithServiceData, _apiAddress);
        try
        {
            var error = await Opened<TA.Ui.Window.DataCollect.View.UnavailableDirectorySelectionError>();
            PickedFolder.Folder = folder;
            await ((TA.Ui.Window.DataCollect.ViewModel.UnavailableDirectorySelectionError)error.DataContext!).PrimaryButtonCommand.Execute();

            var window = await Opened<TA.Ui.Window.DataCollect.View.SuccessCollect>();
            string archive = ((TA.Ui.Window.DataCollect.ViewModel.SuccessCollect)window.DataContext!).ArchivePath;

            Assert.Equal(folder, Path.GetDirectoryName(archive));
            using (var zip = ZipFile.OpenRead(archive))
                Assert.Contains(zip.Entries, e => e.FullName.StartsWith("Data/"));
        }
        finally
        {
            await server.Server!.StopAsync();
            Directory.Delete(folder, true);
        }
    }

    [AvaloniaFact]
    public async Task A_failed_upload_shows_the_network_error_window_and_a_proxy_failure_the_proxy_window()
    {
        var server = await ClickHelpItem(p => p.ToolTipSendServiceData, $"http://127.0.0.1:{ClosedPort}");
        try
        {
            var message = await Opened<TA.Ui.Window.TextMessage.View.TextMessage>();
            Assert.Equal("Сетевые проблемы при отправке данных", ((TA.Ui.Window.TextMessage.ViewModel.TextMessage)message.DataContext!).ContentTitle);
        }
        finally
        {
            await server.Server!.StopAsync();
        }

        server = await ClickHelpItem(p => p.ToolTipSendServiceData, _apiAddress, s => s.AddSingleton<IInitialProxy, ClosedProxy>());
        try
        {
            await Opened<TA.Ui.Window.TxCollect.View.ProxyServerSettingsError>();
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }
}
