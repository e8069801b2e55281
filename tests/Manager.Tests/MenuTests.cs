using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>A business's menu (its tabs), its reports and settings indexes, and what a user with limited access is offered.</summary>
[Collection("server")]
public sealed class MenuTests(ServerFixture server)
{
    /// <summary>The href a page gives a link of its menu or index, by the link's text.</summary>
    static string Link(string html, string text) =>
        WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(html, "href=\"(/[^\"]*)\"[^>]*>(<i[^>]*></i><span[^>]*>)?" + System.Text.RegularExpressions.Regex.Escape(text) + "<").Groups[1].Value);

    static string Key(string url) => System.Text.RegularExpressions.Regex.Match(url, "Key=([^&]*)").Groups[1].Value;

    static async Task<string> Follow(HttpClient client, string html, string text)
    {
        var link = Link(html, text);
        Assert.False(link == "", text + " is not offered");
        var response = await client.GetAsync(link);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>A user signed in who may open the shop with limited access to what is ticked (AccessType and the
    /// Reports/Settings tabs among them as posted).</summary>
    async Task<HttpClient> Restricted(Shop shop, string name, params string[] ticked)
    {
        await shop.Admin.PostAsync("/users", Form(("Name", name), ("Username", name), ("Password", "pw"), ("Type", "Restricted"), ("Businesses", shop.File.ToString())));
        var user = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.User>().Single(x => x.Username == name).Key;
        Assert.Contains("/user-permission-form?BusinessID=" + shop.File + "&UserID=" + user, WebUtility.HtmlDecode(await shop.Page("/user-permissions")));
        var fields = new[] { ("AccessType", "CustomAccess"), ("PermittedActions", "View"), ("User", user.ToString()), ("Business", shop.File.ToString()) }
            .Concat(ticked.Select(x => (x, "true"))).ToArray();
        var saved = await shop.Admin.PostAsync("/user-permission-form?BusinessID=" + shop.File + "&UserID=" + user, Form(fields));
        Assert.Equal("/users", saved.Headers.Location?.ToString());
        var client = server.Client();
        await client.PostAsync("/login", Form(("Username", name), ("Password", "pw")));
        return client;
    }

    [Fact]
    public async Task From_the_start_the_tabs_and_the_reports_and_settings_indexes_lead_to_the_business_pages_and_a_hidden_tab_is_not_offered()
    {
        var shop = await server.Business("Menu shop");
        var summary = await shop.Admin.GetStringAsync((await shop.Admin.GetAsync(shop.Url("/start"))).Headers.Location!.ToString());
        Assert.Contains("Sales Invoices", await Follow(shop.Admin, summary, "Sales Invoices"));
        var reports = await Follow(shop.Admin, summary, "Reports");
        Assert.Contains("New Report", await Follow(shop.Admin, reports, "Cash Summary"));
        var settings = await Follow(shop.Admin, summary, "Settings");
        Assert.Contains("/tax-code-form", await Follow(shop.Admin, settings, "Tax Codes"));
        Assert.Contains("Edit Sales Invoice", Shop.Strip(await Follow(shop.Admin, settings, "Form Defaults")));

        // A user given the customers tab alone is offered no sales invoices: not in the menu, nor among the form defaults.
        var clerk = await Restricted(shop, "menu-clerk", "Customers", "Settings", "FormDefaults");
        var menu = await clerk.GetStringAsync(shop.Url("/summary"));
        Assert.Contains("Customers", await Follow(clerk, menu, "Customers"));
        Assert.Equal("", Link(menu, "Sales Invoices"));
        var defaults = await Follow(clerk, await Follow(clerk, menu, "Settings"), "Form Defaults");
        Assert.Contains("Edit Customer", Shop.Strip(defaults));
        Assert.DoesNotContain("Edit Sales Invoice", Shop.Strip(defaults));
    }

    [Fact]
    public async Task A_user_with_limited_access_is_offered_only_the_tabs_reports_and_settings_granted_and_the_business_chooses_what_the_indexes_show()
    {
        var shop = await server.Business("Permission shop");
        var reportsPage = shop.Url("/reports-view").Replace("FileID=" + shop.File, "FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(shop.File.ToString("N"))));
        var settingsPage = reportsPage.Replace("/reports-view", "/settings-view");

        // Granted: two tabs, one report and one setting, with the Reports and Settings tabs.
        var clerk = await Restricted(shop, "perm-clerk", "Customers", "Reports", "CashSummary", "Settings", "TaxCodes");
        var menu = await clerk.GetStringAsync(shop.Url("/summary"));
        Assert.All(new[] { "Customers", "Reports", "Settings" }, x => Assert.NotEqual("", Link(menu, x)));
        Assert.All(new[] { "Summary", "Suppliers", "Sales Invoices", "Journal Entries" }, x => Assert.Equal("", Link(menu, x)));
        var reports = await clerk.GetStringAsync(reportsPage);
        Assert.NotEqual("", Link(reports, "Cash Summary"));
        Assert.Equal("", Link(reports, "Balance Sheet"));
        Assert.DoesNotContain("/customize-reports", reports);
        var settings = await clerk.GetStringAsync(settingsPage);
        Assert.NotEqual("", Link(settings, "Tax Codes"));
        Assert.Equal("", Link(settings, "Divisions"));
        Assert.Equal("", Link(settings, "User Permissions"));

        // A report or setting ticked counts only with its index's tab granted.
        var other = await Restricted(shop, "perm-other", "Customers", "CashSummary", "TaxCodes");
        Assert.Equal("", Link(await other.GetStringAsync(reportsPage), "Cash Summary"));
        Assert.Equal("", Link(await other.GetStringAsync(settingsPage), "Tax Codes"));

        // Full access keeps all; what the business switched off (Customize) then stays out of the indexes.
        var admin = await shop.Admin.GetStringAsync(reportsPage);
        Assert.NotEqual("", Link(admin, "Balance Sheet"));
        var customizeReports = Link(admin, "Customize");
        await shop.Admin.PostAsync(customizeReports, Form(("Key", Key(customizeReports)), ("CashSummary", "false")));
        Assert.Equal("", Link(await shop.Admin.GetStringAsync(reportsPage), "Cash Summary"));
        Assert.NotEqual("", Link(await shop.Admin.GetStringAsync(reportsPage), "Cash Account Summary"));
        var customizeSettings = Link(await shop.Admin.GetStringAsync(settingsPage), "Customize");
        await shop.Admin.PostAsync(customizeSettings, Form(("Key", Key(customizeSettings)), ("Divisions", "false")));
        Assert.Equal("", Link(await shop.Admin.GetStringAsync(settingsPage), "Divisions"));
        Assert.NotEqual("", Link(await shop.Admin.GetStringAsync(settingsPage), "Tax Codes"));
    }
}
