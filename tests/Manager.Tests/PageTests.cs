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
    public async Task Without_a_session_only_the_sign_in_s_pages_answer_and_a_user_is_refused_a_business_not_his()
    {
        var shop = await server.Business("Guarded shop");
        var other = await server.Business("Other guarded shop");
        shop = shop with { Admin = other.Admin }; // the administrator's latest session
        var visitor = server.Client();
        foreach (var page in new[] { shop.Url("/summary"), shop.Url("/customers"), "/objects", "/reset", "/cors/" + server.Url + "/temp" })
            Assert.Equal("/login", (await visitor.GetAsync(page)).Headers.Location?.ToString());
        Assert.Equal("/login", (await visitor.PostAsync(shop.Url("/customer-form"), Form(("Name", "Intruder")))).Headers.Location?.ToString());
        Assert.Equal("/login", (await visitor.PostAsync("/create-new-business", Form(("Name", "Intruder's")))).Headers.Location?.ToString());
        Assert.DoesNotContain("Intruder", await shop.Text("/customers"));
        Assert.DoesNotContain("Intruder", await shop.Admin.GetStringAsync("/businesses"));
        foreach (var page in new[] { "/login", "/healthy", "/logo" })
            Assert.NotEqual(HttpStatusCode.Redirect, (await visitor.GetAsync(page)).StatusCode);

        // A user allowed one business opens its pages; another's, by key or by file name, are refused.
        await shop.Admin.PostAsync("/users", Form(("Name", "Kim"), ("Username", "kim"), ("Password", "pw"), ("Type", "Restricted"), ("Businesses", shop.File.ToString())));
        var kim = server.Client();
        await kim.PostAsync("/login", Form(("Username", "kim"), ("Password", "pw")));
        Assert.Equal(HttpStatusCode.OK, (await kim.GetAsync(shop.Url("/suppliers"))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await kim.GetAsync(other.Url("/suppliers"))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await kim.PostAsync(other.Url("/customer-form"), Form(("Name", "Intruder")))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await kim.GetAsync("/history2?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(other.File.ToString("N"))))).StatusCode);
        Assert.DoesNotContain("Intruder", await other.Text("/customers"));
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
        // The language is chosen on a select posted under the field it binds, beside the hidden key.
        Assert.Matches("<select class=\"form-control\" name=\"Value\">.*<input type=\"hidden\" name=\"Key\"", (await admin.GetStringAsync("/language-form")).ReplaceLineEndings(""));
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
    public async Task A_form_saved_unchanged_in_a_decimal_comma_format_keeps_its_numbers()
    {
        var shop = await server.Business("Komma shop");
        var item = await shop.Post("/inventory-item-form", ("Name", "Schraube"), ("PurchasePrice", "0.2"), ("SalePrice", "0.6"));
        await shop.Post("/inventory-item-opening-balance-form?Key=" + item, ("Key", item), ("Name", "Schraube"), ("PurchasePrice", "0.2"), ("SalePrice", "0.6"), ("OpeningBalanceQty", "2"), ("OpeningBalanceUnitPrice", "0.2"));
        await shop.Admin.PostAsync("/number-format-form", Form(("Value", "de-DE")));
        try
        {
            // Each number posted back as the form's view model writes it ("0,20").
            var page = await shop.Page("/inventory-item-opening-balance-form?Key=" + item);
            var fields = new[] { "Name", "PurchasePrice", "SalePrice", "OpeningBalanceQty", "OpeningBalanceUnitPrice" }
                .Select(x => (x, System.Text.RegularExpressions.Regex.Match(page, "\\." + x + "\\(\"([^\"]*)\"\\)").Groups[1].Value)).ToArray();
            Assert.Contains(("OpeningBalanceUnitPrice", "0,20"), fields);
            await shop.Post("/inventory-item-opening-balance-form?Key=" + item, [("Key", item), .. fields]);
        }
        finally
        {
            await shop.Admin.PostAsync("/number-format-form", Form(("Value", "en-US")));
        }
        var stored = new ObjectStore().Get(shop.File).OfType<Manager.Model.InventoryItem>().Single();
        Assert.Equal((0.2m, 0.6m, 2m, 0.2m), (stored.PurchasePrice, stored.SalePrice, stored.OpeningBalanceQty, stored.OpeningBalanceUnitPrice));
    }

    [Fact]
    public async Task Service_pages_answer_and_cors_forwards_to_loopback()
    {
        var client = await server.Administrator();
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/healthy")).StatusCode);
        Assert.Equal(Path.GetTempPath(), await client.GetStringAsync("/temp"));
        Assert.Contains("name=\"Password\"", await client.GetStringAsync("/cors/" + server.Url + "/login"));
        var slept = await client.PostAsync("/sleep", Form(("Delay", "0")));
        Assert.Contains("Awake after 0ms", await slept.Content.ReadAsStringAsync());
        Assert.Contains("Manager " + typeof(ManagerServer.Program).Assembly.GetName().Version!.ToString(3), await client.GetStringAsync("/about"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/no-such-page")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/about?FileID=not-a-key")).StatusCode);
    }
}
