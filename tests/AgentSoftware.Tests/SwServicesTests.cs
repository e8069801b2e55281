using System.Text.Json;
using BelsaNia.Interfaces.SystemInfo;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using TA.Services.Interfaces.Http;
using TA.SW.Services;
using TA.Domain.Enums.Crypto;
using TA.Services.Interfaces.TokenOperations;
using TA.SW.Services.BackgroundService.InstallationStatsSenderBackground;
using TA.SW.Services.BackgroundService.NotifyAboutUpdateTokenBackground;
using TA.Ui.Interfaces;
using TA.SW.Abstractions.Enums.UrlProvider;
using TA.SW.Services.Configurations;
using TA.SW.Services.Impls.Support;

namespace AgentSoftware.Tests;

[Collection("crypto provider stand-in")]
public class SwServicesTests
{
    private static SwConfiguration Config() => new(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
    {
        ["SwConfiguration:InstallationServiceUrl"] = "http://127.0.0.1:5000/setup",
        ["SwConfiguration:SetupProxyServerUrlPath"] = "/proxy",
        ["SwConfiguration:AutoImportUrlPath"] = "/import/{0}",
    }).Build());

    [Fact]
    public void SwUrlProvider_builds_page_urls_with_utm_tags()
    {
        var provider = new SwUrlProvider(Config(), NullLogger<SwUrlProvider>.Instance);

        Assert.Equal("http://127.0.0.1:5000/setup/proxy?utm_source=belsania&utm_medium=error_resolve&utm_campaign=network_update_error",
            provider.GetUrl(SwPage.SetupProxyServer, UtmMedium.ErrorResolve, UtmCampaign.NetworkError));
        Assert.Equal("http://127.0.0.1:5000/setup/import/42?utm_source=belsania&utm_medium=context_menu&utm_campaign=user_request",
            provider.GetUrlWithDefaultUtm(SwPage.AutoImport, null, "42"));
    }

    [Fact]
    public async Task Installer_id_left_in_the_home_folder_is_sent_and_moved_to_the_version_folder()
    {
        using var agent = new TestAgent();
        File.WriteAllText(Path.Combine(agent.HomeFolder, "inst42.sourceWithRestart"), "");
        var posts = new List<string>();
        var (server, address) = await LoopbackServer.Start(async context =>
            posts.Add(context.Request.Path + " " + await new StreamReader(context.Request.Body).ReadToEndAsync()));
        await using var _ = server;
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["SwConfiguration:InstallationServiceUrlBackend"] = address.ToString().TrimEnd('/'),
            ["SwConfiguration:LogStatsUrlPath"] = "/api/stats/install",
        }).Build();
        await using var provider = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(config)
            .AddSingleton<ICommonInfo>(agent).AddSingleton<IAgentVersionInfo>(agent)
            .AddSingleton<IHttpClientCreator, PlainHttpClientCreator>()
            .AddSwServices().BuildServiceProvider();
        var sender = provider.GetServices<IHostedService>().OfType<InstallationStatsSender>().Single();

        await sender.StartAsync(CancellationToken.None);
        await sender.ExecuteTask!;

        var post = Assert.Single(posts);
        Assert.StartsWith("/api/stats/install ", post);
        var body = JsonDocument.Parse(post[post.IndexOf(' ')..]).RootElement;
        Assert.Equal(("inst42", true, agent.CurrentVersion),
            (body.GetProperty("installerId").GetString(), body.GetProperty("isRestart").GetBoolean(), body.GetProperty("version").GetString()));
        Assert.Equal(["inst42.source"], Directory.GetFiles(agent.ExecutableFolder).Select(Path.GetFileName));
        Assert.Empty(Directory.GetFiles(agent.HomeFolder));
    }

    private sealed class TokenDrivers : ITokenDriverService
    {
        public int Checks;
        public bool ValidateTokenDriver(CryptoProviderType cryptoProvider) => ++Checks == 1;
    }

    [Fact]
    public async Task Missing_token_drivers_are_told_to_the_user_once()
    {
        using var agent = new TestAgent();
        var drivers = new TokenDrivers();
        var ui = new UiOperation();
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
            { ["SwConfiguration:TokenUpdateNotifier:BetweenCheckTime"] = "00:00:00.050" }).Build();
        await using var provider = new ServiceCollection().AddLogging().AddSingleton<IConfiguration>(config)
            .AddSingleton<ITokenDriverService>(drivers).AddSingleton<IUiOperation>(ui).AddSingleton<ICommonInfo>(agent)
            .AddSingleton<IAgentVersionInfo>(agent).AddSingleton<IHttpClientCreator, PlainHttpClientCreator>()
            .AddSwServices().AddWindowsSwServices().BuildServiceProvider();
        var notifier = provider.GetServices<IHostedService>().OfType<NotifyAboutUpdateTokenBackground>().Single();

        await notifier.StartAsync(CancellationToken.None);
        await notifier.ExecuteTask!.WaitAsync(TimeSpan.FromSeconds(10));

        // A first check finds the drivers; the second does not, and checking stops after the notification.
        Assert.Equal(2, drivers.Checks);
        Assert.NotNull(Assert.Single(ui.Notifications).ButtonSettings.OnSuccessButtonClickCommand);
    }

    [Fact]
    public async Task Settings_page_opens_in_the_browser_with_its_utm_tags()
    {
        using var opener = new FakeOpener();

        new SwExplorer(NullLogger<SwExplorer>.Instance, new SwUrlProvider(Config(), NullLogger<SwUrlProvider>.Instance)).OpenSetupProxyServerUrl();

        Assert.Equal(["http://127.0.0.1:5000/setup/proxy?utm_source=belsania&utm_medium=context_menu&utm_campaign=user_request"],
            await opener.Opened(1));
    }
}
