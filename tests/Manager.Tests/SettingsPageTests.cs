using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class SettingsPageTests(ServerFixture server)
{
    [Fact]
    public async Task The_base_currency_saved_shows_on_the_summary()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Euro shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Euro shop").Key.ToString();
        await admin.PostAsync("/bank-account-form?FileID=" + file, Form(("Name", "Main bank"), ("StartingBalance", "250")));
        Assert.Contains("select2data: Currency", await admin.GetStringAsync("/base-currency-form?FileID=" + file));

        var euro = Manager.Model.Master.Currencies.All.Single(x => x.Code == "EUR").Key.ToString();
        var key = Manager.Serialization.BaseCurrency.ToString();
        var saved = await admin.PostAsync("/base-currency-form?FileID=" + file + "&Key=" + key, Form(("Key", key), ("Currency", euro)));
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        Assert.Matches("Main bank</td><td[^>]*>€250.00", await admin.GetStringAsync("/summary?FileID=" + file));
    }
}
