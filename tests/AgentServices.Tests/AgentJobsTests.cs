using System.IO.Compression;
using System.Xml.Linq;
using BackgroundAgentTask.Di;
using BackgroundAgentTask.OldVersionsCleanerBackground;
using BelsaNia.Interfaces.SystemInfo;
using CommonInfoProvider.Linux;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using NLog;
using NLog.Config;
using TA.Services;
using TA.Services.DataCollect;
using TA.Services.Http;
using TA.Services.DataCollect.Logs;
using TA.Services.DataCollect.System;
using TA.Services.Interfaces.DataCollect;
using TA.Services.Interfaces.Support;
using TA.Services.LoggingProvider;
using TA.Services.Support;

namespace AgentServices.Tests;

public class AgentJobsTests
{
    [Fact]
    public void Agent_version_comes_from_version_json_when_the_flag_file_is_beside_it()
    {
        // data/UseVersionFromJson and data/version.json are copied beside the test assembly.
        Assert.Equal("3.2.7.1", AgentActualVersion.Version);
        var info = new CommonInfoLinux();
        Assert.Equal("3.2.7.1", info.CurrentVersion);
        Assert.Equal(6, info.ProtocolVersion);
        Assert.Equal(Path.Combine(Directory.GetParent(info.ExecutableFolder)!.FullName, "BelsaNiaLaunch.sh"), info.ExecutablePath);
    }

    [Fact]
    public void Protocol_version_comes_from_the_protocolVersion_argument()
    {
        var run = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet",
            $"\"{typeof(Program).Assembly.Location}\" --protocolVersion=9") { RedirectStandardOutput = true })!;
        string output = run.StandardOutput.ReadToEnd().Trim();
        run.WaitForExit();
        Assert.Equal("3.2.7.1 9", output);
        Assert.Equal(6, AgentActualVersion.ProtocolVersion);
    }

    [Fact]
    public async Task Restart_starts_the_launcher_again_and_stops_the_running_agent()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        string marker = Path.Combine(agent.HomeFolder, "restarted");
        File.WriteAllText(agent.ExecutablePath, $"#!/bin/bash\necho again > '{marker}'\n");
        var tray = new FakeTray();
        var lifetime = new Microsoft.Extensions.Hosting.Internal.ApplicationLifetime(NullLogger<Microsoft.Extensions.Hosting.Internal.ApplicationLifetime>.Instance);
        using var locker = new Helpers.Business.ApplicationLocker(Path.Combine(agent.HomeFolder, "agent.lock"));
        Assert.True(locker.Lock());
        var restart = new TA.Services.LifeTimeControlling.RestartAgentService(locker, lifetime,
            new TA.Services.LifeTimeControlling.TaUiConnector(tray, new FakeUi()), NullLogger<TA.Services.LifeTimeControlling.RestartAgentService>.Instance,
            new TA.Services.LifeTimeControlling.Linux.LinuxApplicationStarter(NullLogger<TA.Services.LifeTimeControlling.Linux.LinuxApplicationStarter>.Instance), agent);

        restart.RestartAgentNow();

        Assert.True(lifetime.ApplicationStopping.IsCancellationRequested);
        for (int i = 0; i < 50 && !File.Exists(marker); i++) await Task.Delay(100);
        Assert.Equal("again", File.ReadAllText(marker).Trim());
    }

    [Fact]
    public void Restart_that_cannot_start_the_launcher_keeps_the_agent_running_locked_and_in_the_tray()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        var tray = new FakeTray();
        var lifetime = new Microsoft.Extensions.Hosting.Internal.ApplicationLifetime(NullLogger<Microsoft.Extensions.Hosting.Internal.ApplicationLifetime>.Instance);
        string lockPath = Path.Combine(agent.HomeFolder, "agent.lock");
        using var locker = new Helpers.Business.ApplicationLocker(lockPath);
        Assert.True(locker.Lock());
        // The Windows starter runs the launcher itself, and there is none in the home folder.
        var restart = new TA.Services.LifeTimeControlling.RestartAgentService(locker, lifetime,
            new TA.Services.LifeTimeControlling.TaUiConnector(tray, new FakeUi()), NullLogger<TA.Services.LifeTimeControlling.RestartAgentService>.Instance,
            new TA.Services.LifeTimeControlling.Windows.WindowsApplicationStarter(NullLogger<TA.Services.LifeTimeControlling.Windows.WindowsApplicationStarter>.Instance), agent);

        Assert.ThrowsAny<Exception>(restart.RestartAgentNow);

        Assert.False(lifetime.ApplicationStopping.IsCancellationRequested);
        Assert.Equal(new[] { "off", "on" }, tray.Icon);
        using var other = new Helpers.Business.ApplicationLocker(lockPath);
        Assert.False(other.Lock());
    }

    [Fact]
    public async Task Owner_changer_takes_the_Log_folder_and_nohup_out_every_period_in_minutes()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        Directory.CreateDirectory(Path.Combine(agent.ExecutableFolder, "Log"));
        File.WriteAllText(Path.Combine(agent.HomeFolder, "nohup.out"), "");
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["TaBackgroundService:UseDelay"] = "false",
            ["FileOwnerChanger:ChangePeriodInMinutes"] = "2"
        }).Build();
        var config = new BackgroundAgentTask.LinuxFileOwnerChangerBackground.FileOwnerChangerConfig(configuration);
        var changer = new NoOwnerChange();
        var service = new BackgroundAgentTask.LinuxFileOwnerChangerBackground.LinuxFileOwnerChangerService(config, changer,
            NullLogger<BackgroundAgentTask.LinuxFileOwnerChangerBackground.LinuxFileOwnerChangerService>.Instance, agent, configuration);

        await service.StartAsync(CancellationToken.None);
        for (int i = 0; i < 50 && changer.Changed.Count < 2; i++) await Task.Delay(100);
        await service.StopAsync(CancellationToken.None);

        Assert.Equal(TimeSpan.FromMinutes(2), config.ChangePeriod);
        Assert.Equal(new[] { Path.Combine(agent.ExecutableFolder, "Log"), Path.Combine(agent.HomeFolder, "nohup.out") }, changer.Changed);
    }

    [Fact]
    public void Owner_changer_takes_the_paths_listed_in_its_settings()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["FileOwnerChanger:ChangePaths:0"] = "Log",
            ["FileOwnerChanger:ChangePaths:1"] = "data"
        }).Build();

        var config = new BackgroundAgentTask.LinuxFileOwnerChangerBackground.FileOwnerChangerConfig(configuration);

        Assert.Equal(new[] { "Log", "data" }, config.ChangePaths);
    }

    [Fact]
    public void Client_session_check_passes_on_Linux_without_the_Windows_TCP_table()
    {
        var check = new ClientSessionCheckService(new NetworkMonitor.Services.Client.Impl.DefaultClientLookup(),
            NullLogger<ClientSessionCheckService>.Instance);
        Assert.True(check.CheckClientSession(new Microsoft.AspNetCore.Http.DefaultHttpContext().Connection));
    }

    [Fact]
    public async Task Old_versions_cleaner_keeps_current_minus_two_micro_versions_and_archives_logs()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        string home = agent.HomeFolder;
        Directory.CreateDirectory(Path.Combine(home, "3.2.3", "Log"));
        File.WriteAllText(Path.Combine(home, "3.2.3", "Log", "a.log"), "old log");
        Directory.CreateDirectory(Path.Combine(home, "3.2.4.9"));
        Directory.CreateDirectory(Path.Combine(home, "3.2.5"));
        Directory.CreateDirectory(Path.Combine(home, "not-a-version"));

        var service = CleanerServices(agent).GetServices<IHostedService>().Single();
        await service.StartAsync(CancellationToken.None);
        for (int i = 0; i < 100 && Directory.Exists(Path.Combine(home, "3.2.4.9")); i++) await Task.Delay(100);
        await service.StopAsync(CancellationToken.None);

        Assert.False(Directory.Exists(Path.Combine(home, "3.2.3")));
        Assert.False(Directory.Exists(Path.Combine(home, "3.2.4.9")));
        Assert.True(Directory.Exists(Path.Combine(home, "3.2.5")));
        Assert.True(Directory.Exists(agent.ExecutableFolder));
        Assert.True(Directory.Exists(Path.Combine(home, "not-a-version")));
        using (var zip = ZipFile.OpenRead(Path.Combine(home, "OldTALogs", "3.2.3.0", OldVersionsCleaner.ArchiveFileName)))
            Assert.Contains(zip.Entries, e => e.Name == "a.log");
        Assert.True(File.Exists(Path.Combine(home, "OldTALogs", "3.2.4.9", OldVersionsCleaner.LogsNotFoundFileName)));
    }

    [Fact]
    public void Old_versions_cleaner_runs_at_the_version_the_agent_ships_with()
    {
        // 048_TAUi/version.json, copied here as shipped/version.json.
        string shipped = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "shipped", "version.json")))
            .RootElement.GetProperty("Version").GetString()!;
        var agent = new FakeCommonInfo(shipped);
        string older = Path.Combine(agent.HomeFolder, (AgentVersion.Parse(shipped) - 3).ToString());
        Directory.CreateDirectory(older);

        CleanerServices(agent).GetRequiredService<BackgroundAgentTask.Interfaces.OldVersionsCleanerBackground.IOldVersionsCleaner>().Clean();

        Assert.False(Directory.Exists(older));
        Assert.True(Directory.Exists(agent.ExecutableFolder));
    }

    private static ServiceProvider CleanerServices(FakeCommonInfo agent) => new ServiceCollection()
        .AddLogging()
        .AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["TaBackgroundService:UseDelay"] = "false"
        }).Build())
        .AddSingleton<ICommonInfo>(agent)
        .AddSingleton<IFolderInfo>(agent)
        .AddSingleton<IVersionsAssistant, VersionsAssistant>()
        .AddOldVersionsCleanerBackgroundService()
        .BuildServiceProvider();

    [Fact]
    public void Extended_logging_switch_rewrites_NLog_config_and_log_folder_is_the_file_target_folder()
    {
        string configPath = Path.Combine(AppContext.BaseDirectory, "NLog.config");
        LogManager.Configuration = new XmlLoggingConfiguration(configPath);
        var provider = new AgentLogProviderNLog();
        Assert.False(provider.ExtendedLogging);

        provider.SwitchGlobalLogLevel();
        Assert.True(provider.ExtendedLogging);
        Assert.Equal("Trace", MinLevelInFile(configPath));

        provider.SwitchGlobalLogLevel();
        Assert.False(provider.ExtendedLogging);
        Assert.Equal("Info", MinLevelInFile(configPath));
        Assert.Equal(Path.Combine(AppContext.BaseDirectory, "Log"), provider.GetCurrentLogDir());
    }

    [Fact]
    public async Task Diagnostic_archive_from_the_hosts_container_holds_the_logs_without_request_traces_and_the_system_data()
    {
        var agent = new FakeCommonInfo("3.2.7.1");
        Directory.CreateDirectory(Path.Combine(agent.ExecutableFolder, "Log", "RequestTrace"));
        File.WriteAllText(Path.Combine(agent.ExecutableFolder, "Log", "BelsaNia.log"), "main log");
        File.WriteAllText(Path.Combine(agent.ExecutableFolder, "Log", "RequestTrace", "trace.log"), "trace");
        // As 048's host: the crypto provider (its stand-in here) loaded, the shared modules, then the system's own.
        CryptoProvider.StandIn.CryptoProviderStandIn.Install(agent.HomeFolder);
        TA.IxdeTro.Wrapper.IxdeTroFactoryWrapper.Initialize();
        try
        {
            var services = new ServiceCollection().AddLogging()
                .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build())
                .AddSingleton<ICommonInfo>(agent).AddSingleton<IFolderInfo>(agent);
            Telbenix.SystemData.Di.AddTxSystemData(services);
            TA.IxdeTro.Integration.IxdeTroIntegrationInfrastructure.Deploy(services);
            // The crypto library as 022's ProcessorInfrastructure makes it, without the UI's logon callback.
            services.AddScoped(_ => TA.IxdeTro.Wrapper.IxdeTroFactoryWrapper.Create(new CryptoSettings()));
            services.DeployLinux();
            using var provider = services.BuildServiceProvider();
            var outDir = Directory.CreateTempSubdirectory("ta-archive").FullName;

            string archive = await provider.GetRequiredService<IDataCollector>().Collect(outDir, excludeRequestTraceLogs: true);

            Assert.StartsWith($"3.2.7.1_{DateTime.Now:dd.MM.yyyy}_", Path.GetFileName(archive));
            using var zip = ZipFile.OpenRead(archive);
            Assert.Contains("system_info.json", zip.Entries.Select(e => e.Name));
            Assert.Contains("crypto_providers_info.json", zip.Entries.Select(e => e.Name));
            using var logs = new ZipArchive(zip.Entries.Single(e => e.Name == "BelsaNia.Log.zip").Open());
            Assert.Equal(new[] { "BelsaNia.log" }, logs.Entries.Select(e => e.FullName));
        }
        finally
        {
            TA.IxdeTro.Wrapper.IxdeTroFactoryWrapper.DeInitialize();
        }
    }

    [Fact]
    public void Token_driver_check_fails_when_a_library_named_in_CryptoPro_settings_is_missing()
    {
        var cryptoPro = new FakeCryptoPro();
        var check = new TA.Services.TokenOperations.TokenDriverService(NullLogger<TA.Services.TokenOperations.TokenDriverService>.Instance, cryptoPro,
            new TA.Services.TokenOperations.Configurations.TokenDriverValidator(NullLogger<TA.Services.TokenOperations.Configurations.TokenDriverValidator>.Instance));
        string library = Path.GetTempFileName();
        cryptoPro.Libs[IxdeTro.Interface.Base.TokenType.JaCarta] = new() { ["ProviderPath"] = library };
        Assert.True(check.ValidateTokenDriver());

        cryptoPro.Libs[IxdeTro.Interface.Base.TokenType.VipNet_ruTOKEN] = new() { ["ProviderPath"] = library, ["Library"] = library + ".gone" };
        Assert.False(check.ValidateTokenDriver());
        Assert.True(check.ValidateTokenDriver(TA.Domain.Enums.Crypto.CryptoProviderType.CryptoServerCsp));

        cryptoPro.Installed = false;
        Assert.Throws<TA.SW.Abstractions.Exceptions.Crypto.CryptoProviderNotFoundException>(() => check.ValidateTokenDriver());
    }

    [Fact]
    public async Task Queue_runs_at_most_TasksCountLimit_handlers_at_once_and_handles_every_item()
    {
        var config = new TA.Services.Queue.QueueHandlerConfig(new ConfigurationBuilder().AddInMemoryCollection(
            new Dictionary<string, string?> { ["QueueHandlerConfig:TasksCountLimit"] = "2" }).Build());
        using var queue = new TA.Services.Queue.QueueHandler<int>(NullLogger<TA.Services.Queue.QueueHandler<int>>.Instance, config, "Upload");
        int running = 0, most = 0;
        var handled = new System.Collections.Concurrent.ConcurrentBag<int>();
        queue.HandleElement += async item =>
        {
            int now = Interlocked.Increment(ref running);
            lock (handled) most = Math.Max(most, now);
            await Task.Delay(100);
            Interlocked.Decrement(ref running);
            handled.Add(item);
        };

        for (int i = 1; i <= 5; i++) queue.AddToQueue(i);
        for (int i = 0; i < 100 && handled.Count < 5; i++) await Task.Delay(50);

        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, handled.Order());
        Assert.Equal(2, most);
    }

    [Fact]
    public async Task Queue_worker_ends_while_no_handler_is_attached_and_the_next_addition_hands_on_what_waited()
    {
        var config = new TA.Services.Queue.QueueHandlerConfig(new ConfigurationBuilder().Build());
        using var queue = new TA.Services.Queue.QueueHandler<int>(NullLogger<TA.Services.Queue.QueueHandler<int>>.Instance, config, "Upload");
        var worker = queue.GetType().GetField("_handler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;

        queue.AddToQueue(1);
        for (int i = 0; i < 50 && worker.GetValue(queue) != null; i++) await Task.Delay(20);
        Assert.Null(worker.GetValue(queue));

        var handled = new System.Collections.Concurrent.ConcurrentBag<int>();
        queue.HandleElement += item => { handled.Add(item); return Task.CompletedTask; };
        queue.AddToQueue(2);
        for (int i = 0; i < 50 && handled.Count < 2; i++) await Task.Delay(20);
        Assert.Equal(new[] { 1, 2 }, handled.Order());
    }

    [Fact]
    public async Task Queue_worker_hands_on_nothing_more_once_CancelHandling_is_called_while_it_runs()
    {
        var config = new CancelOnFirstLimitRead();
        using var queue = new TA.Services.Queue.QueueHandler<int>(NullLogger<TA.Services.Queue.QueueHandler<int>>.Instance, config, "Upload");
        var handled = new System.Collections.Concurrent.ConcurrentBag<int>();
        queue.HandleElement += item => { handled.Add(item); return Task.CompletedTask; };
        // The worker reads the limit after its cancellation check and before it hands the item on.
        config.OnRead = queue.CancelHandling;

        queue.AddToQueue(1);
        await Task.Delay(300);
        Assert.Empty(handled);
    }

    private static string? MinLevelInFile(string path) =>
        XDocument.Load(path).Descendants(XName.Get("logger", "http://www.nlog-project.org/schemas/NLog.xsd")).Single().Attribute("minlevel")?.Value;
}
