using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class PageTests(ServerFixture server)
{
    [Fact]
    public async Task Login_refuses_a_wrong_password_and_signs_the_administrator_in()
    {
        var client = server.Client();
        var page = await client.GetStringAsync("/login");
        Assert.Contains("name=\"Password\"", page);

        var wrong = await client.PostAsync("/login", Form(("Username", "nobody"), ("Password", "x")));
        Assert.Equal(HttpStatusCode.OK, wrong.StatusCode);
        Assert.Contains("color: red", await wrong.Content.ReadAsStringAsync());

        await server.Administrator();
    }

    [Fact]
    public async Task A_user_added_on_the_users_page_signs_in_with_the_password()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Jane's shop")));
        await admin.PostAsync("/create-new-business", Form(("Name", "Other shop")));
        var shop = System.Text.RegularExpressions.Regex.Match(await admin.GetStringAsync("/users"), "<option value=\"([^\"]+)\">Jane&#39;s shop<").Groups[1].Value;
        var added = await admin.PostAsync("/users", Form(("Name", "Jane Roe"), ("Username", "jane"), ("Password", "s3cret"), ("Type", "Restricted"), ("Businesses", shop)));
        Assert.Equal(HttpStatusCode.Redirect, added.StatusCode);
        Assert.Contains("Jane Roe", await admin.GetStringAsync("/users"));

        var jane = server.Client();
        var bad = await jane.PostAsync("/login", Form(("Username", "jane"), ("Password", "wrong")));
        Assert.Equal(HttpStatusCode.OK, bad.StatusCode);
        var good = await jane.PostAsync("/login", Form(("Username", "JANE"), ("Password", "s3cret")));
        Assert.Equal("/businesses", good.Headers.Location?.ToString());
        // Jane is no administrator: the users page refuses her, and she sees only her business.
        Assert.Contains("You are not authorised", await jane.GetStringAsync("/users"));
        var hers = await jane.GetStringAsync("/businesses");
        Assert.Contains("Jane&#39;s shop", hers);
        Assert.DoesNotContain("Other shop", hers);
    }

    [Fact]
    public async Task A_business_is_added_listed_and_gone_after_reset()
    {
        var admin = await server.Administrator();
        Assert.Contains("/create-new-business", await admin.GetStringAsync("/add-business"));
        var created = await admin.PostAsync("/create-new-business", Form(("Name", "Acme & Sons")));
        Assert.Equal("/businesses", created.Headers.Location?.ToString());
        var listed = await admin.GetStringAsync("/businesses");
        Assert.Contains("Acme &amp; Sons", listed);

        // The newer business pages name the business by its file name: its frame shows the name.
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Acme & Sons").Key.ToString("N");
        var history = await admin.GetStringAsync("/history2?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file)));
        Assert.Contains("Acme &amp; Sons", history);
        Assert.Contains("nothing to fix", history);
        // The list leads into the business: its start page opens on its summary.
        var start = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(listed, "href=\"([^\"]+)\">Acme").Groups[1].Value);
        var opened = await admin.GetAsync(start);
        Assert.StartsWith("/summary?", opened.Headers.Location?.ToString());
        Assert.Contains("Retained earnings", await admin.GetStringAsync(opened.Headers.Location));

        Assert.Equal("OK", await admin.GetStringAsync("/reset"));
        admin = await server.Administrator();
        Assert.DoesNotContain("Acme", await admin.GetStringAsync("/businesses"));
    }

    [Fact]
    public async Task Preferences_show_the_chosen_language_and_the_uploaded_logo()
    {
        var admin = await server.Administrator();
        var posted = await admin.PostAsync("/language-form", Form(("Key", Manager.Serialization.Language.ToString()), ("Value", "de")));
        Assert.Equal("/preferences", posted.Headers.Location?.ToString());
        var preferences = await admin.GetStringAsync("/preferences");
        await admin.PostAsync("/language-form", Form(("Key", Manager.Serialization.Language.ToString()), ("Value", "en-US")));
        Assert.Contains("Deutsch", preferences);
        Assert.Contains("123,456,789.00", preferences);

        await admin.PostAsync("/number-format-form", Form(("Value", "de-DE")));
        var german = await admin.GetStringAsync("/preferences");
        await admin.PostAsync("/number-format-form", Form(("Value", "en-US")));
        Assert.Contains("123.456.789,00", german);

        var logo = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1, 2, 3 }) { Headers = { ContentType = new("image/png") } }, "File", "logo.png" } };
        await admin.PostAsync("/logo-form", logo);
        Assert.Equal(new byte[] { 1, 2, 3 }, await admin.GetByteArrayAsync("/logo"));
        Assert.Contains("translator", await admin.GetStringAsync("/translations"));
    }

    [Fact]
    public async Task Service_pages_answer_and_cors_forwards_to_loopback()
    {
        var client = server.Client();
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/healthy")).StatusCode);
        Assert.Equal(Path.GetTempPath(), await client.GetStringAsync("/temp"));
        Assert.Equal(Path.GetTempPath(), await client.GetStringAsync("/cors/" + server.Url + "/temp"));
        var slept = await client.PostAsync("/sleep", Form(("Delay", "0")));
        Assert.Contains("Awake after 0ms", await slept.Content.ReadAsStringAsync());
        Assert.Contains("Manager " + typeof(ManagerServer.Program).Assembly.GetName().Version!.ToString(3), await client.GetStringAsync("/about"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/no-such-page")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/about?FileID=not-a-key")).StatusCode);
    }
}
