using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>A form value that doesn't parse.</summary>
[Collection("server")]
public sealed class FormValueTests(ServerFixture server)
{
    [Fact]
    public async Task A_non_numeric_amount_on_a_form_answers_400_and_stores_nothing()
    {
        var shop = await server.Business("Bad number shop");
        var cash = await shop.Post("/cash-account-form", ("Name", "Till"));
        var receipt = await shop.Admin.PostAsync(shop.Url("/cash-receipt-form"), Form(("Date", "2026-12-01"), ("CashAccount", cash), ("Payer", "Bob"), ("Lines[0].Amount", "abc")));
        Assert.Equal(HttpStatusCode.BadRequest, receipt.StatusCode);
        var transfer = await shop.Admin.PostAsync(shop.Url("/inter-account-transfer-form"), Form(("Date", "2026-12-01"), ("PaidFrom", shop.Bank), ("ReceivedIn", cash), ("Amount", "abc")));
        Assert.Equal(HttpStatusCode.BadRequest, transfer.StatusCode);
        Assert.Contains("\"abc\" is not a valid Decimal.", await transfer.Content.ReadAsStringAsync());
        var objects = new ObjectStore().Get(shop.File).ToArray();
        Assert.Empty(objects.OfType<Manager.Model.CashReceipt>());
        Assert.Empty(objects.OfType<Manager.Model.InterAccountTransfer>());
    }
}
