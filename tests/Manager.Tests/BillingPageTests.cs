using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class BillingPageTests(ServerFixture server)
{
    static Manager.Model.License License() =>
        new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.License>().Single(x => x.Key == Manager.Serialization.License);

    [Fact]
    public async Task A_card_is_refused_while_unpaid_and_the_trial_stays_until_the_subscription_is_paid()
    {
        var admin = await server.Administrator();
        new ObjectStore().Put(Guid.Empty, new Manager.Model.License { Key = Manager.Serialization.License, IsTrial = true, Timestamp = new DateTime(2026, 1, 2) });
        Assert.Contains("Free trial since 2026-01-02", await admin.GetStringAsync("/billing"));
        Assert.Contains("name=\"CardNumber\"", await admin.GetStringAsync("/credit-card-details"));

        var card = Form(("CardNumber", "4242 4242 4242 4242"), ("EmailAddress", "owner@shop.test"));
        var refused = await admin.PostAsync("/credit-card-details", card);
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Contains("unpaid", await refused.Content.ReadAsStringAsync());
        Assert.True(License().IsTrial);
        Assert.Equal("OK", await admin.GetStringAsync("/reset-free-trial"));
        Assert.True(License().Timestamp > DateTime.UtcNow.AddMinutes(-1));
        Assert.Contains("your free trial has expired", await admin.GetStringAsync("/expired"));

        server.Billing.MarkPaid("owner@shop.test");
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("/credit-card-details", card)).StatusCode);
        Assert.False(License().IsTrial);
        Assert.Contains("successfully activated", await admin.GetStringAsync("/license"));

        // A subscriber's card update goes with its token; a delinquent licence is let through for a day.
        await admin.PostAsync("/delinquent?Value=true", Form());
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("/credit-card-details", card)).StatusCode);
        Assert.True(License().SuppressDelinquentUntil > DateTime.UtcNow.AddHours(23));
    }

    [Fact]
    public async Task The_program_starts_a_trial_and_in_the_cloud_edition_a_business_s_pages_lead_to_expired_once_it_ended_unpaid()
    {
        var shop = await server.Business("Cloud shop");
        new ObjectStore().Remove(Guid.Empty, Manager.Serialization.License);
        // A Cloud edition server over the same data folder writes the licence record as it starts: a trial from then.
        var cloud = ManagerServer.Program.Build(new[] { "--DataFolder", server.DataFolder, "--Port", "0", "--Edition", "Cloud" });
        await cloud.StartAsync();
        try
        {
            Assert.True(License().IsTrial);
            Assert.True(License().Timestamp > DateTime.UtcNow.AddMinutes(-1));
            var admin = server.Client();
            admin.BaseAddress = new Uri(cloud.Urls.First());
            await admin.PostAsync("/login", Form(("Username", "administrator"), ("Password", "")));
            Assert.Equal("False", await admin.GetStringAsync("/delinquent"));
            Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync(shop.Url("/summary"))).StatusCode);

            // Thirty days on, unpaid: the business's pages go to Expired; the card is refused and they stay there.
            var license = License();
            license.Timestamp = DateTime.UtcNow.AddDays(-31);
            new ObjectStore().Put(Guid.Empty, license);
            Assert.Equal("/expired", (await admin.GetAsync(shop.Url("/summary"))).Headers.Location?.ToString());
            Assert.Contains("your free trial has expired", await admin.GetStringAsync("/expired"));
            Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/credit-card-details", Form(("CardNumber", "4242 4242 4242 4242"), ("EmailAddress", "cloud@shop.test")))).StatusCode);
            Assert.Equal("/expired", (await admin.GetAsync(shop.Url("/customers"))).Headers.Location?.ToString());
        }
        finally
        {
            await cloud.StopAsync();
            Manager.Edition.Current = Manager.Edition.Server;
        }
    }

    [Fact]
    public async Task The_customer_token_changes_only_from_the_old_one_and_a_plan_unpaid_shows_the_error()
    {
        var admin = await server.Administrator();
        new ObjectStore().Put(Guid.Empty, new Manager.Model.License { Key = Manager.Serialization.License, CustomerToken = "cus_old" });
        Assert.Contains("name=\"Old\"", await (await admin.PostAsync("/change-customer-token-form", Form(("Old", "CUS_OLD"), ("New", "cus_new")))).Content.ReadAsStringAsync());
        Assert.Equal("OK", await (await admin.PostAsync("/change-customer-token-form", Form(("Old", "cus_old"), ("New", "cus_new")))).Content.ReadAsStringAsync());
        Assert.Equal("cus_new", License().CustomerToken);

        File.WriteAllText(Path.Combine(server.DataFolder, "plans"), "EUR 1500\n");
        // The billing page's plan leads to it.
        var plan = System.Text.RegularExpressions.Regex.Match(await admin.GetStringAsync("/billing"), "href=\"(/start-subscription[^\"]*)\"").Groups[1].Value;
        Assert.Contains("15 EUR per month", await admin.GetStringAsync(System.Net.WebUtility.HtmlDecode(plan)));
        var unpaid = await admin.PostAsync("/start-subscription?currency=eur", Form(("stripeToken", "tok_1")));
        Assert.Contains("unpaid", await unpaid.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Redirect, (await admin.GetAsync("/start-subscription?currency=chf")).StatusCode);
    }
}
