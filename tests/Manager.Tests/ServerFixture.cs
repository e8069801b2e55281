using System.Net;
using System.Text.RegularExpressions;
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

    /// <summary>A new business with a bank account (1,000 to start) and a sales and a rent account, its administrator signed in.</summary>
    public async Task<Shop> Business(string name)
    {
        var admin = await Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", name)));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == name).Key;
        var (sales, rent) = (Guid.NewGuid(), Guid.NewGuid());
        new ObjectStore().PutMany(file, [new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" }, new Manager.Model.ProfitAndLossStatementAccount { Key = rent, Name = "Rent" }]);
        var bank = await (await admin.PostAsync("/bank-account-form?FileID=" + file, Form(("Name", "Main bank"), ("StartingBalance", "1000")))).Content.ReadAsStringAsync();
        return new Shop(admin, file, bank, sales, rent);
    }
}

/// <summary>A business the tests enter transactions in through its pages.</summary>
public sealed record Shop(HttpClient Admin, Guid File, string Bank, Guid Sales, Guid Rent)
{
    public string Q => "FileID=" + File;

    public string Url(string page) => page + (page.Contains('?') ? "&" : "?") + Q;

    public async Task<string> Post(string page, params (string, string)[] fields)
    {
        var response = await Admin.PostAsync(Url(page), ServerFixture.Form(fields));
        Assert.True(response.StatusCode is HttpStatusCode.OK or HttpStatusCode.Redirect, page + ": " + response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    public async Task<string> Page(string page) => await Admin.GetStringAsync(Url(page));

    /// <summary>The page's text, its tags taken out and its spaces run together.</summary>
    public async Task<string> Text(string page) => Regex.Replace(Regex.Replace(await Page(page), "<[^>]+>", " "), @"\s+", " ");

    /// <summary>A page's text, its tags taken out, its entities decoded and its spaces run together.</summary>
    public static string Strip(string html) => Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), @"\s+", " ");

    /// <summary>The links of a page to another, in order.</summary>
    public static string[] Links(string html, string page) =>
        Regex.Matches(html, "href=\"(" + page + "[^\"]*)\"").Select(x => WebUtility.HtmlDecode(x.Groups[1].Value)).ToArray();
}

[CollectionDefinition("server")]
public sealed class ServerCollection : ICollectionFixture<ServerFixture>
{
}
