using System.Net;
using Microsoft.AspNetCore.Builder;

namespace Manager.Tests;

/// <summary>The server started in this process on a free loopback port, over an empty data folder.</summary>
public sealed class ServerFixture : IAsyncLifetime
{
    WebApplication app;
    /// <summary>The billing back end stand-in the server's RpcUrl and SubscriptionUrl point at.</summary>
    public Stubs.ManagerRPC.Server.BillingServerHost Billing { get; private set; }
    public string Url { get; private set; }
    /// <summary>The local S3 (moto) the attachments test serves the store from.</summary>
    public string AttachmentsUrl { get; } = "http://127.0.0.1:19850/";
    public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "manager-tests-" + Guid.NewGuid().ToString("N"));

    public async Task InitializeAsync()
    {
        Billing = await Stubs.ManagerRPC.Server.BillingServerHost.StartAsync(0);
        app = ManagerServer.Program.Build(new[] { "--DataFolder", DataFolder, "--Port", "0", "--RpcUrl", Billing.Address, "--SubscriptionUrl", Billing.Address, "--AttachmentsUrl", AttachmentsUrl });
        await app.StartAsync();
        Url = app.Urls.First();
    }

    public async Task DisposeAsync()
    {
        await app.StopAsync();
        await Billing.DisposeAsync();
        Directory.Delete(DataFolder, true);
    }

    /// <summary>A client keeping its own cookies, not following redirects.</summary>
    public HttpClient Client() =>
        new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Url) };

    public async Task<HttpClient> Administrator()
    {
        var client = Client();
        var response = await client.PostAsync("/login", Form(("Username", "administrator"), ("Password", "")));
        Assert.Equal("/businesses", response.Headers.Location?.ToString());
        return client;
    }

    public static FormUrlEncodedContent Form(params (string, string)[] values) =>
        new FormUrlEncodedContent(values.Select(x => new KeyValuePair<string, string>(x.Item1, x.Item2)));
}

[CollectionDefinition("server")]
public sealed class ServerCollection : ICollectionFixture<ServerFixture>
{
}
