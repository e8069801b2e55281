using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;

namespace QuataVik.Tests;

/// <summary>The daemon's init after a restart, from the session the first run stored.</summary>
public sealed class DaemonSessionTests
{
    [Fact]
    public async Task A_restarted_daemon_with_a_stored_session_loads_its_settings_and_profiles()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var folder = Directory.CreateTempSubdirectory("quatavik-daemon-").FullName;
        (await http.PostAsync("/standin/profiles", Json(new[]
        {
            new { IdExternalDataProfile = Guid.NewGuid(), Path = folder, SyncRole = "SOURCE", Bucket = "clinic", StorageEndpoint = "http://127.0.0.1:19601" },
        }))).EnsureSuccessStatusCode();
        (await http.PostAsync("/standin/device-settings", Json(new { IsServiceEnabled = true, provider = "minio" }))).EnsureSuccessStatusCode();
        // The registry (Windows) keeps what the first run's sign-in stored; the restart reads it.
        var registry = new MemoryRegistry();
        var user = Guid.NewGuid();
        Services(registry).GetRequiredService<ISessionStateService>().Login(user, backEnd.Url + "/", Bearer(user, backEnd.Url + "/"), "refresh", SessionSlot.Daemon);

        var restarted = Services(registry);
        Assert.True(await restarted.GetRequiredService<IDaemonInitializer>().RunAsync(CancellationToken.None));

        var deviceId = registry.Get(@"Software\Torterex\Propojka", "DeviceId");
        var device = JsonNode.Parse(await http.GetStringAsync($"/standin/devices/{deviceId}"))!;
        Assert.Equal(user.ToString(), (string?)device["IdUser"]);
        Assert.Contains("BEGIN CERTIFICATE", (string?)device["PublicCert"]);
        var config = restarted.GetRequiredService<IAppConfig>();
        Assert.Equal(Guid.Parse((string)device["IdCompany"]!), config.Get<Guid>("ApiCore:TenantId"));
        Assert.Equal("minio", config.Get<string>("Local:S3Provider"));
        Assert.Equal(folder, config.Get<string>("ExternalDataProfiles:0:Path"));
        // The S3 slot was made from the company's API account and stored for the next start.
        Assert.True(Guid.TryParse(registry.Get(@"Software\Torterex\Propojka", "S3_idUser"), out _));

        // A device the back end switched off, with no profile to run, fails the init.
        (await http.PostAsync("/standin/profiles", Json(Array.Empty<object>()))).EnsureSuccessStatusCode();
        (await http.PostAsync("/standin/device-settings", Json(new { IsServiceEnabled = false }))).EnsureSuccessStatusCode();
        Assert.False(await Services(registry).GetRequiredService<IDaemonInitializer>().RunAsync(CancellationToken.None));
    }

    [Fact]
    public async Task A_profile_without_an_id_reloaded_in_place_of_one_with_an_id_keeps_no_id()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var folder = Directory.CreateTempSubdirectory("quatavik-daemon-").FullName;
        var daemon = SignedInDaemon(backEnd.Url + "/");
        // The dashboard lists a saved profile, then in its place another one not yet saved with an id.
        foreach (var id in new Guid?[] { Guid.NewGuid(), null })
        {
            (await http.PostAsync("/standin/profiles", Json(new[] { new { IdExternalDataProfile = id, Path = folder, SyncRole = "SOURCE", Bucket = "clinic" } }))).EnsureSuccessStatusCode();
            Assert.True(await daemon.GetRequiredService<IDaemonInitializer>().RunAsync(CancellationToken.None));
            Assert.Equal(id, daemon.GetRequiredService<IAppConfig>().Get<Guid?>("ExternalDataProfiles:0:IdExternalDataProfile"));
        }
    }

    [Fact]
    public async Task A_daemon_whose_back_end_does_not_answer_keeps_the_default_metadata_limit()
    {
        string url;
        using (var gone = LoopbackServer.StartBackEnd())
        {
            url = gone.Url + "/";
        }

        var daemon = SignedInDaemon(url);
        Assert.False(await daemon.GetRequiredService<IDaemonInitializer>().RunAsync(CancellationToken.None));

        // No global settings came, so the watchers' metadata posts keep the default limit.
        Assert.Equal(131072, daemon.GetRequiredService<IAppSettings>().GetGlobalSettings().MaxFileMetadataJsonBytes);
    }

    /// <summary>A restarted daemon whose first run's sign-in stored the session for the back end.</summary>
    private static ServiceProvider SignedInDaemon(string backEndUrl)
    {
        var registry = new MemoryRegistry();
        var user = Guid.NewGuid();
        Services(registry).GetRequiredService<ISessionStateService>().Login(user, backEndUrl, Bearer(user, backEndUrl), "refresh", SessionSlot.Daemon);
        return Services(registry);
    }

    private static ServiceProvider Services(MemoryRegistry registry)
        => new ServiceCollection().AddTorterexServices().AddSingleton<IRegistryStore>(registry).BuildServiceProvider();

    private static StringContent Json(object body) => new(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");

    private static string Bearer(Guid user, string audience)
    {
        static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return B64("{\"alg\":\"none\"}") + "." + B64(JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["UserId"] = user.ToString(),
            ["aud"] = audience,
            ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(),
        })) + ".sig";
    }
}

/// <summary>The Windows registry's current-user values, in memory (on Linux the program keeps none).</summary>
internal sealed class MemoryRegistry : IRegistryStore
{
    private readonly Dictionary<string, string> _values = new(StringComparer.OrdinalIgnoreCase);

    public string? Get(string subKeyPath, string valueName) => _values.GetValueOrDefault(subKeyPath + ":" + valueName);

    public void Set(string subKeyPath, string valueName, string value) => _values[subKeyPath + ":" + valueName] = value;
}
