using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class LicensePageTests(ServerFixture server)
{
    [Fact]
    public async Task The_product_key_page_refuses_a_key()
    {
        var admin = await server.Administrator();
        Assert.Contains("name=\"Value\"", await admin.GetStringAsync("/product-key"));

        var refused = await admin.PostAsync("/product-key", Form(("Value", "ABCDEFG-HIJKLMN-OPQRSTU-VWXYZAB-CDEFGHI-JKLMNOP")));
        Assert.Equal(HttpStatusCode.Redirect, refused.StatusCode);
        Assert.Contains("Product key is not valid", await admin.GetStringAsync(refused.Headers.Location.ToString()));

        // The key the page names as valid only up to version 19.9 is sent to renew.
        var old = await admin.PostAsync("/product-key", Form(("Value", "4870943-3196114-874375")));
        Assert.Contains("valid for versions 19.9 or lower", await admin.GetStringAsync(old.Headers.Location.ToString()));
        Assert.False(File.Exists(Path.Combine(server.DataFolder, "key")));
    }

    [Fact]
    public async Task The_license_page_shows_the_trial_until_the_licence_is_paid_and_delinquency_is_kept()
    {
        var admin = await server.Administrator();
        var store = new ObjectStore();
        var license = new Manager.Model.License { Key = Manager.Serialization.License, IsTrial = true, Timestamp = DateTime.UtcNow };
        store.Put(Guid.Empty, license);
        Assert.Contains("This is evaluation version", await admin.GetStringAsync("/license"));

        await admin.PostAsync("/delinquent?Value=true", Form());
        Assert.Equal("True", await admin.GetStringAsync("/delinquent"));

        license.IsTrial = false;
        store.Put(Guid.Empty, license);
        Assert.Contains("successfully activated", await admin.GetStringAsync("/license"));
    }
}
