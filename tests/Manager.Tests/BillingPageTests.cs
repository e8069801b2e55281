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
    public async Task The_customer_token_changes_only_from_the_old_one_and_a_plan_unpaid_shows_the_error()
    {
        var admin = await server.Administrator();
        new ObjectStore().Put(Guid.Empty, new Manager.Model.License { Key = Manager.Serialization.License, CustomerToken = "cus_old" });
        Assert.Contains("name=\"Old\"", await (await admin.PostAsync("/change-customer-token-form", Form(("Old", "CUS_OLD"), ("New", "cus_new")))).Content.ReadAsStringAsync());
        Assert.Equal("OK", await (await admin.PostAsync("/change-customer-token-form", Form(("Old", "cus_old"), ("New", "cus_new")))).Content.ReadAsStringAsync());
        Assert.Equal("cus_new", License().CustomerToken);

        File.WriteAllText(Path.Combine(server.DataFolder, "plans"), "EUR 1500\n");
        Assert.Contains("15 EUR per month", await admin.GetStringAsync("/start-subscription?currency=eur&email=00"));
        var unpaid = await admin.PostAsync("/start-subscription?currency=eur", Form(("stripeToken", "tok_1")));
        Assert.Contains("unpaid", await unpaid.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Redirect, (await admin.GetAsync("/start-subscription?currency=chf")).StatusCode);
    }
}
