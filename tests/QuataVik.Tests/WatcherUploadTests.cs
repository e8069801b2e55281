using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;
using QuataVik.Services.Storage.Providers.AwsS3;

namespace QuataVik.Tests;

/// <summary>The folder watchers the daemon starts from its profiles, uploading into a local S3 (moto).</summary>
public sealed class WatcherUploadTests
{
    [Fact]
    public async Task A_source_profile_uploads_the_files_already_there_and_the_new_ones()
    {
        using var s3 = LoopbackServer.Start(port => $"-m moto.server -H 127.0.0.1 -p {port}");
        var folder = Directory.CreateTempSubdirectory("quatavik-watch-").FullName;
        File.WriteAllText(Path.Combine(folder, "before.txt"), "already there");
        using var client = new AmazonS3Client(new BasicAWSCredentials("key", "secret"),
            new AmazonS3Config { ServiceURL = s3.Url, ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
        await client.PutBucketAsync("clinic");

        // The back end the watcher reports each upload to, which knows the profile.
        using var backEnd = LoopbackServer.StartBackEnd();
        var profile = Guid.NewGuid();
        (await new HttpClient().PostAsync(backEnd.Url + "/standin/profiles", new StringContent($$"""[{"IdExternalDataProfile": "{{profile}}"}]"""))).EnsureSuccessStatusCode();

        var services = new ServiceCollection().AddTorterexServices().AddSingleton<IRegistryStore>(new MemoryRegistry()).BuildServiceProvider();
        services.GetRequiredService<ISessionStateService>().Login(Guid.NewGuid(), backEnd.Url + "/", "bearer", "refresh", SessionSlot.S3);
        var config = services.GetRequiredService<IAppConfig>();
        App.LoadLocalSettings(config);
        config.Set("Local:S3Endpoint", s3.Url);
        config.Set("Local:S3:WithSsl", false);
        config.Set("ExternalDataProfiles:0:IdExternalDataProfile", profile);
        config.Set("ExternalDataProfiles:0:Path", folder);
        config.Set("ExternalDataProfiles:0:SyncRole", "SOURCE");
        config.Set("ExternalDataProfiles:0:SourceRights", "READ_WRITE");
        config.Set("ExternalDataProfiles:0:Bucket", "Clinic");
        config.Set("ExternalDataProfiles:0:BucketPath", "/xray/");
        config.Set("ExternalDataProfiles:0:AccessKey", "key");
        config.Set("ExternalDataProfiles:0:SecretKey", "secret");

        // The backfill (full sync of what is already in the folder) runs on its period, shortened here.
        AwsS3StorageProvider.WatcherPeriodicFullSyncInterval = TimeSpan.FromSeconds(2);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        await services.GetRequiredService<IWatchersBootstrapper>().StartFromProfilesAsync(cts.Token);
        Assert.Equal("Ok", config.Get<string>("Health:Profiles"));

        Assert.Equal("already there", await WaitForObjectAsync(client, "xray/before.txt", cts.Token));
        File.WriteAllText(Path.Combine(folder, "after.txt"), "new one");
        Assert.Equal("new one", await WaitForObjectAsync(client, "xray/after.txt", cts.Token));
        // Once the back end took the upload, the file's extraction document is uploaded into the same (lowercased) bucket.
        MinIOS3.LocalFileSyncMetadata.ExtractionUploadOutcome extraction;
        while (!MinIOS3.LocalFileSyncMetadata.TryReadExtractionState(Path.Combine(folder, "after.txt"), out extraction) || extraction.State is null)
        {
            await Task.Delay(500, cts.Token);
        }

        Assert.Equal(MinIOS3.LocalFileSyncMetadata.ExtractionStateUploaded, extraction.State);
        // The daemon's own files (its sync database, the database's journal, the root marker) are no user files: over
        // a few more periodic passes none of them is posted to the back end.
        await Task.Delay(TimeSpan.FromSeconds(8), cts.Token);
        var posted = System.Text.Json.Nodes.JsonNode.Parse(await new HttpClient().GetStringAsync(backEnd.Url + "/standin/external-data"))!.AsArray();
        Assert.Equal(["after.txt", "before.txt"], posted.Select(file => (string)file!["FileName"]!).Distinct().Order());

        // What the daemon answers the back end's GetWatcherStatus with.
        var status = await services.GetRequiredService<DaemonCommandProcessor>().ProcessAsync(
            new() { MessageId = "m", CorrelationId = "c", CommandType = "GetWatcherStatus" }, cts.Token);
        var payload = System.Text.Json.JsonSerializer.SerializeToNode(status.Payload)!;
        Assert.True((bool)payload["isDaemon"]!);
        Assert.Equal(1, (int)payload["connectedProfiles"]!);

        await services.GetRequiredService<IWatchersBootstrapper>().ClearAllAsync(CancellationToken.None);
    }

    [Fact]
    public async Task The_storage_browser_mirrors_the_profile_bucket_path_to_a_local_folder()
    {
        using var s3 = LoopbackServer.Start(port => $"-m moto.server -H 127.0.0.1 -p {port}");
        using var client = new AmazonS3Client(new BasicAWSCredentials("key", "secret"),
            new AmazonS3Config { ServiceURL = s3.Url, ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
        await client.PutBucketAsync("clinic");
        await client.PutObjectAsync(new PutObjectRequest { BucketName = "clinic", Key = "xray/a.txt", ContentBody = "a" });
        await client.PutObjectAsync(new PutObjectRequest { BucketName = "clinic", Key = "xray/sub/b.txt", ContentBody = "b" });
        await client.PutObjectAsync(new PutObjectRequest { BucketName = "clinic", Key = "other/c.txt", ContentBody = "c" });
        var local = Directory.CreateTempSubdirectory("quatavik-mirror-").FullName;
        File.WriteAllText(Path.Combine(local, "stale.txt"), "not in the bucket");

        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        var config = services.GetRequiredService<IAppConfig>();
        App.LoadLocalSettings(config);
        config.Set("Local:S3Endpoint", s3.Url);
        config.Set("Local:S3:WithSsl", false);
        config.Set("ExternalDataProfiles:0:Path", local);
        config.Set("ExternalDataProfiles:0:SyncRole", "SOURCE");
        config.Set("ExternalDataProfiles:0:Bucket", "Clinic");
        config.Set("ExternalDataProfiles:0:BucketPath", "/xray/");
        config.Set("ExternalDataProfiles:0:AccessKey", "key");
        config.Set("ExternalDataProfiles:0:SecretKey", "secret");
        var browser = services.GetRequiredService<QuataVik.ViewModels.S3BrowserViewModel>();

        await browser.StartMirrorToLocalAsync(local, overwrite: true, removeExtraneous: true);

        Assert.Equal(["a.txt", Path.Combine("sub", "b.txt")],
            Directory.GetFiles(local, "*", SearchOption.AllDirectories).Select(file => Path.GetRelativePath(local, file)).Order());
        Assert.Equal("b", File.ReadAllText(Path.Combine(local, "sub", "b.txt")));
    }

    /// <summary>A watcher's sync rule that sets only the latest creation date: a file created after it stays out of the bucket.</summary>
    [Fact]
    public async Task A_sync_rule_with_only_a_latest_creation_date_uploads_no_file_created_after_it()
    {
        using var s3 = LoopbackServer.Start(port => $"-m moto.server -H 127.0.0.1 -p {port}");
        using var client = new AmazonS3Client(new BasicAWSCredentials("key", "secret"),
            new AmazonS3Config { ServiceURL = s3.Url, ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
        await client.PutBucketAsync("clinic");
        var folder = Directory.CreateTempSubdirectory("quatavik-rule-").FullName;
        File.WriteAllText(Path.Combine(folder, "today.txt"), "created today");
        var provider = new AwsS3StorageProvider();
        await provider.ConnectAsync(new QuataVik.Services.Storage.Abstractions.ObjectStorageConnectionOptions(s3.Url, "key", "secret", UseSsl: false));

        await provider.MirrorLocalToBucketAsync(folder, "clinic", "until-yesterday", syncRules: [new ExternalDataProfileSyncRuleSettings(null!, null!, null!, null!, DateCreatedMax: DateTimeOffset.UtcNow.AddDays(-1))]);
        await provider.MirrorLocalToBucketAsync(folder, "clinic", "until-tomorrow", syncRules: [new ExternalDataProfileSyncRuleSettings(null!, null!, null!, null!, DateCreatedMax: DateTimeOffset.UtcNow.AddDays(1))]);

        var keys = (await client.ListObjectsV2Async(new ListObjectsV2Request { BucketName = "clinic" })).S3Objects?.Select(item => item.Key) ?? [];
        Assert.Equal(["until-tomorrow/today.txt"], keys.Where(key => key.EndsWith("today.txt")));
    }

    private static async Task<string> WaitForObjectAsync(IAmazonS3 client, string key, CancellationToken token)
    {
        while (true)
        {
            try
            {
                using var response = await client.GetObjectAsync("clinic", key, token);
                using var reader = new StreamReader(response.ResponseStream);
                return await reader.ReadToEndAsync(token);
            }
            catch (AmazonS3Exception ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                await Task.Delay(500, token);
            }
        }
    }
}

/// <summary>A Python server (moto's S3, a stand-in) on a free loopback port, for the length of a test.</summary>
internal sealed class LoopbackServer : IDisposable
{
    private readonly Process _process;

    private LoopbackServer(Process process, string url)
    {
        _process = process;
        Url = url;
    }

    public string Url { get; }

    /// <summary>The vendor back end's stand-in (stubs/PropojkaBackend).</summary>
    public static LoopbackServer StartBackEnd()
    {
        var standIn = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/PropojkaBackend/propojka_backend.py");
        return Start(port => $"\"{standIn}\" {port}");
    }

    public static LoopbackServer Start(Func<int, string> arguments)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var process = Process.Start(new ProcessStartInfo("python3", arguments(port))
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (DateTime.UtcNow < deadline)
        {
            try
            {
                using var probe = new TcpClient();
                probe.Connect(IPAddress.Loopback, port);
                return new LoopbackServer(process, $"http://127.0.0.1:{port}");
            }
            catch (SocketException)
            {
                Thread.Sleep(200);
            }
        }

        process.Kill();
        throw new InvalidOperationException("the server did not start: " + arguments(port));
    }

    public void Dispose()
    {
        _process.Kill();
        _process.Dispose();
    }
}
