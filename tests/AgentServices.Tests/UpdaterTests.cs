using System.Text;
using BelsaNia.Interfaces.SystemInfo;
using Helpers.Interfaces;
using Helpers.SystemInfo;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Stubs.UpdateServer;
using TA.Services.Http;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.LifeTimeControlling;
using TA.Services.Interfaces.Proxy;
using TA.Services.Proxy;
using TA.Ui.Interfaces;
using Updater;
using Updater.Interfaces;

namespace AgentServices.Tests;

public class UpdaterTests
{
    [Fact]
    public async Task Signalled_update_downloads_extracts_replaces_changed_files_with_backup_and_restarts()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        string home = agent.HomeFolder;
        Write(home, "Scripts/run.sh", "old run");
        Write(home, "Scripts/same.sh", "same");
        Write(home, "BelsaNiaLaunch.sh", "old launcher");
        var package = Directory.CreateTempSubdirectory("ta-package").FullName;
        Write(package, "Scripts/run.sh", "new run");
        Write(package, "Scripts/same.sh", "same");
        Write(package, "Scripts/added.sh", "added");
        Write(package, "BelsaNiaLaunch.sh", "new launcher");
        Write(package, "version.json", "{\"Version\":\"3.2.8.0\"}");
        Write(package, "BelsaNia", "binary");
        var sameBefore = File.GetLastWriteTimeUtc(Path.Combine(home, "Scripts/same.sh"));

        await using var server = await UpdateServerHost.StartAsync(TcpPortHelper.GetRandomPortNumber(), "3.2.8.0", package);
        var restart = new FakeRestart();
        var provider = BuildProvider(agent, server, restart, new FakeUi());
        var hosted = provider.GetServices<IHostedService>().ToList();
        foreach (var service in hosted) await service.StartAsync(CancellationToken.None);

        provider.GetRequiredService<IUpdaterManager>().SignalUpdate();
        await restart.Restarted.Task.WaitAsync(TimeSpan.FromSeconds(30));
        foreach (var service in hosted) await service.StopAsync(CancellationToken.None);

        Assert.Equal("binary", Read(home, "3.2.8.0/BelsaNia"));
        Assert.Equal("new launcher", Read(home, "BelsaNiaLaunch.sh"));
        Assert.Contains("3.2.8.0", Read(home, "version.json"));
        Assert.Equal("new run", Read(home, "Scripts/run.sh"));
        Assert.Equal("added", Read(home, "Scripts/added.sh"));
        Assert.Equal("old run", Read(home, "3.2.7.1/Scripts/run.sh"));
        Assert.Equal(sameBefore, File.GetLastWriteTimeUtc(Path.Combine(home, "Scripts/same.sh")));
    }

    [Fact]
    public async Task No_update_when_the_server_is_closed_or_has_the_same_version_and_a_network_error_is_shown()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        var ui = new FakeUi();
        var server = await UpdateServerHost.StartAsync(TcpPortHelper.GetRandomPortNumber(), "3.2.7.1", Directory.CreateTempSubdirectory("ta-package").FullName);
        var downloader = BuildProvider(agent, server, new FakeRestart(), ui).GetRequiredService<Updater.Internal.Interfaces.IUpdateDownloader>();

        Assert.False((await downloader.DownloadUpdateAsync()).DownloadSuccess);
        server.Version = "3.2.8.0";
        server.Open = false;
        Assert.False((await downloader.DownloadUpdateAsync()).DownloadSuccess);
        Assert.Empty(ui.Notifications);
        Assert.False(Directory.Exists(Path.Combine(agent.HomeFolder, "3.2.8.0")));

        await server.DisposeAsync();
        Assert.False((await downloader.DownloadUpdateAsync()).DownloadSuccess);
        Assert.Single(ui.Notifications);
    }

    private static ServiceProvider BuildProvider(FakeCommonInfo agent, UpdateServerHost server, FakeRestart restart, FakeUi ui)
    {
        return new ServiceCollection()
            .AddLogging()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Updater:UpdateServerAddress"] = server.Address
            }).Build())
            .AddSingleton<IFolderInfo>(agent)
            .AddSingleton<IAgentVersionInfo>(agent)
            .AddSingleton<IInitialProxy, FakeInitialProxy>()
            .AddSingleton<IHttpClientCreator, HttpClientCreator>()
            .AddSingleton<IFileOwnerChanger, NoOwnerChange>()
            .AddSingleton<Telbenix.SystemData.Abstractions.IDataCollector, FakeSystemData>()
            .AddSingleton<IUiOperation>(ui)
            .AddSingleton<IRestartAgentService>(restart)
            .AddUpdater()
            .BuildServiceProvider();
    }

    private static void Write(string root, string relative, string text)
    {
        var path = Path.Combine(root, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text, Encoding.UTF8);
    }

    private static string Read(string root, string relative) => File.ReadAllText(Path.Combine(root, relative));
}
