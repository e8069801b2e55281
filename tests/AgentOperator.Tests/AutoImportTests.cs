using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using BelsaNia.Interfaces.SystemInfo;
using Helpers.FileSystem;
using Helpers.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Stubs.OperatorApi;
using TA.DB;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Services;
using TA.OS;
using TA.OS.AutoImport.Di;
using TA.Services.Http;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Proxy;
using TA.Services.Interfaces.Queue;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.Services.Proxy;
using TA.Services.Queue;
using TA.SW.Abstractions.Configurations;
using TA.SW.Services.Configurations;
using TA.Ui.Interfaces;

namespace AgentOperator.Tests;

using Org = TA.DB.Abstractions.Models.Org;

/// <summary>The agent's host with auto-import over the operator API stand-in and a real SQLite file.</summary>
public sealed class AutoImportTests : IAsyncLifetime, IFolderInfo
{
    private readonly string _home = Directory.CreateTempSubdirectory("autoimport").FullName;
    private readonly AutoSignLicenseTests.Tray _tray = new();
    private OperatorApiHost _api;
    private IHost _host;

    public string ExecutableFolder => _home;
    public string HomeFolder => _home;
    public string EnvironmentFolder => _home;
    public string ExecutablePath => Path.Combine(_home, "agent");

    public async Task InitializeAsync()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _api = await OperatorApiHost.StartAsync(port);
    }

    /// <summary>Organisations with a folder, a refresh token and an access token the stand-in does not know, out of date or not.</summary>
    private async Task StartAgent(params (string Folder, string RefreshToken, bool AccessTokenInDate)[] orgs)
    {
        var builder = new HostApplicationBuilder(new HostApplicationBuilderSettings { DisableDefaults = true });
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["OSIntegrationConfig:OSEndPointInfo:IntegrationApiAddress"] = _api.Address,
            ["AuthServiceConfig:Address"] = _api.Address,
            ["TaBackgroundService:UseDelay"] = "false",
            ["OSAutoImportConfig:SleepingTime"] = "00:00:00.2",
            ["OSAutoImportConfig:ImportDraftAsyncChecks:FirstDelay"] = "00:00:00.1",
            // Files above 6 bytes go up in 5-byte chunks.
            ["OSAutoImportConfig:MaxIndivisibleFileSize"] = "6",
            ["OSAutoImportConfig:ChunkSize"] = "5"
        });
        var services = builder.Services;
        services.AddSqliteContext(Path.Combine(_home, "agent.db"));
        services.AddSqliteRepositories();
        services.AddSingleton<IFolderInfo>(this).AddSingleton<IUiOperation>(_tray)
            .AddSingleton<ISwConfiguration, SwConfiguration>()
            .AddSingleton<IFileSystemAssistant, FileSystemAssistant>()
            .AddSingleton<IInitialProxy, InitialProxy>().AddSingleton<IHttpClientCreator, HttpClientCreator>()
            .AddSingleton<IServiceProviderAdapter, TA.Services.ServiceProviderAdapter.ServiceProviderAdapter>()
            .AddSingleton<IQueueHandlerConfig, QueueHandlerConfig>()
            .AddSingleton<IQueueHandlersProvider, QueueHandlersProvider>();
        OSIntegrationInfrastructure.Deploy(services);
        OSAutoImportInfrastructure.Deploy(services);
        _host = builder.Build();
        using (var scope = _host.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            foreach (var (folder, refreshToken, accessTokenInDate) in orgs)
            {
                var org = new Org { Id = Guid.NewGuid(), Inn = "7700000001", ShortName = "Org " + folder, SearchString = folder, DateOfAdd = DateTime.Now };
                db.OrgRepository.Insert(org);
                db.OrgAuthInfoRepository.Insert(new OrgAuthInfo
                {
                    Id = Guid.NewGuid(), OrgId = org.Id, AccessToken = "stale", RefreshToken = refreshToken,
                    AccessTokenExpTime = DateTime.UtcNow.AddMinutes(accessTokenInDate ? 5 : -1), RefreshTokenExpTime = DateTime.UtcNow.AddDays(1)
                });
                db.AutoImportSettingsRepository.Insert(new AutoImportSettings
                {
                    Id = Guid.NewGuid(), OrgId = org.Id, IsEnabled = true, DirectoryPath = folder, DateOfAdd = DateTime.Now
                });
            }
            db.Save();
        }
        await _host.StartAsync();
    }

    private async Task<string> IssueRefreshToken()
    {
        using var http = new HttpClient();
        using var response = await http.PostAsync(_api.Address + "/stub/tokens", null);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("refresh_token").GetString();
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 300 && !condition(); i++)
        {
            await Task.Delay(100);
        }
        Assert.True(condition());
    }

    public async Task DisposeAsync()
    {
        if (_host != null)
        {
            await _host.StopAsync();
            _host.Dispose();
        }
        await _api.DisposeAsync();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        Directory.Delete(_home, true);
    }

    [Fact]
    public async Task A_dropped_file_is_imported_as_a_draft_and_deleted_and_a_bad_one_is_moved_aside()
    {
        var folder = Path.Combine(_home, "in");
        await StartAgent((folder, await IssueRefreshToken(), false));
        await WaitFor(() => Directory.Exists(folder));

        File.WriteAllText(Path.Combine(folder, "good.xml"), "<doc>1</doc>");
        File.WriteAllText(Path.Combine(folder, "bad.xml"), "<doc>");

        await WaitFor(() => !File.Exists(Path.Combine(folder, "good.xml")) && File.Exists(Path.Combine(folder, "NonImported", "bad.xml")));
        var draft = Assert.Single(_api.ImportItems.Values, q => q.Status == "Success");
        Assert.Equal("good.xml", draft.FileName);
        Assert.Equal("<doc>1</doc>", System.Text.Encoding.UTF8.GetString(draft.Content.ToArray()));
        Assert.Equal(3 + 1, _api.Requests.Count(q => q == "POST /api/v1/import/upload"));
    }

    [Fact]
    public async Task A_bad_folder_and_a_refused_token_stop_their_organisations_with_a_tray_notification()
    {
        var folder = Path.Combine(_home, "in");
        Directory.CreateDirectory(folder);
        // The access token is refused (401), then so is the refresh token.
        await StartAgent(("relative/folder", "any", false), (folder, "refused", true));
        File.WriteAllText(Path.Combine(folder, "a.txt"), "text");

        await WaitFor(() => _tray.Notifications.Count == 2);
        using var scope = _host.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
        Assert.True(db.AutoImportSettingsRepository.FirstOrDefault(q => q.DirectoryPath == "relative/folder").IsDirectoryBad);
        Assert.Single(db.OrgAuthInfoRepository.All().Where(q => q.IsExpired));
        Assert.True(File.Exists(Path.Combine(folder, "a.txt")));
        Assert.Empty(_api.ImportItems);
        Assert.Contains("POST /api/v1/import/upload", _api.Requests);
        Assert.Contains("POST /connect/token", _api.Requests);
    }
}
