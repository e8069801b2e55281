using System.Net;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>What a user with limited access may post, a form's stored defaults, the lock date on the model-built forms.</summary>
[Collection("server")]
public sealed class FormRulesTests(ServerFixture server)
{
    [Fact]
    public async Task A_clerk_who_may_view_and_create_invoices_starts_from_the_stored_default_cannot_date_before_the_lock_date_nor_update()
    {
        var shop = await server.Business("Clerk shop");
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        await shop.Post("/lock-date-form?Key=" + Manager.Serialization.LockDate, ("Date", "2026-06-30"));
        var defaultKey = Manager.Serialization.GetGuidByType(typeof(Manager.Model.SalesInvoice));
        await shop.Post("/sales-invoice-form?Key=" + defaultKey, ("To", customer), ("Description", "Net 30 days"));
        var bankDefault = Manager.Serialization.GetGuidByType(typeof(Manager.Model.BankAccount)).ToString();
        await shop.Post("/bank-account-form?Key=" + bankDefault, ("Key", bankDefault), ("Name", "Bank (default)"));

        await shop.Post("/users", ("Name", "clerk"), ("Username", "clerk"), ("Password", "pw"), ("Type", "Restricted"), ("Businesses", shop.File.ToString()));
        var user = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.User>().Single(x => x.Username == "clerk").Key;
        await shop.Admin.PostAsync("/user-permission-form?BusinessID=" + shop.File + "&UserID=" + user, Form(("AccessType", "CustomAccess"), ("PermittedActions", "View_Create"),
            ("User", user.ToString()), ("Business", shop.File.ToString()), ("SalesInvoices", "true"), ("BankAndCashAccounts", "true"), ("BankAccounts2", shop.Bank)));
        await shop.Post("/bank-account-form", ("Name", "Other bank"));
        var clerk = server.Client();
        await clerk.PostAsync("/login", Form(("Username", "clerk"), ("Password", "pw")));

        // The bank accounts the clerk was given are offered (the tab's one name on both sides).
        var banks = await clerk.GetStringAsync(shop.Url("/bank-account-autocomplete"));
        Assert.Contains("Main bank", banks);
        Assert.DoesNotContain("Bank (default)", banks);
        var tab = await clerk.GetStringAsync("/bank-and-cash-accounts?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(shop.File.ToString("N"))));
        Assert.Contains("Main bank", tab);
        Assert.DoesNotContain("Other bank", tab);
        // A new invoice starts from the default; dated before the lock date it is refused.
        Assert.Contains("value=\"Net 30 days\"", await clerk.GetStringAsync(shop.Url("/sales-invoice-form")));
        var locked = await clerk.PostAsync(shop.Url("/sales-invoice-form"), Form(("IssueDate", "2026-03-01"), ("Lines[0].Amount", "100")));
        Assert.Equal(HttpStatusCode.BadRequest, locked.StatusCode);
        Assert.StartsWith("No transaction dated before lock date", await locked.Content.ReadAsStringAsync());
        var created = await clerk.PostAsync(shop.Url("/sales-invoice-form"), Form(("IssueDate", "2026-08-01"), ("Lines[0].Amount", "100")));
        var key = Guid.Parse(await created.Content.ReadAsStringAsync());
        var invoice = new ObjectStore().Get(shop.File).OfType<Manager.Model.SalesInvoice>().Single(x => x.Key == key);
        Assert.Equal(("Net 30 days", Guid.Parse(customer)), (invoice.Description, invoice.To!.Value));

        // Viewing and creating is not updating.
        var update = await clerk.PostAsync(shop.Url("/sales-invoice-form?Key=" + key), Form(("Description", "Changed")));
        Assert.Equal(HttpStatusCode.BadRequest, update.StatusCode);
        Assert.Equal("You don't have a permission to update this object.", await update.Content.ReadAsStringAsync());
        // Nor on a page that stands under no tab (the bank account's form).
        var bank = await clerk.PostAsync(shop.Url("/bank-account-form?Key=" + shop.Bank), Form(("Key", shop.Bank), ("Name", "Changed")));
        Assert.Equal(HttpStatusCode.BadRequest, bank.StatusCode);
        // The list shows the invoice and leaves the default out.
        var list = await shop.Page("/sales-invoices");
        Assert.Contains(key.ToString(), list);
        Assert.DoesNotContain(defaultKey.ToString(), list);
    }
}
