using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>The general ledger (the first commit's Extensions/Transactions.cs) as the summary and lists show it.</summary>
[Collection("server")]
public sealed class LedgerTests(ServerFixture server)
{
    async Task<(Func<string, (string, string)[], Task<string>> post, Func<string, Task<string>> text, Guid file)> Business(string name)
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", name)));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == name).Key;
        async Task<string> Post(string page, (string, string)[] fields)
        {
            var response = await admin.PostAsync(page + "?FileID=" + file, Form(fields));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }
        async Task<string> Text(string page) => Regex.Replace(await admin.GetStringAsync(page + (page.Contains('?') ? "&" : "?") + "FileID=" + file), "<[^>]+>", " ");
        return (Post, Text, file);
    }

    static Guid Account(Guid file, string name)
    {
        var key = Guid.NewGuid();
        new ObjectStore().Put(file, new Manager.Model.ProfitAndLossStatementAccount { Key = key, Name = name });
        return key;
    }

    [Fact]
    public async Task The_summary_of_an_invoice_a_receipt_a_payment_and_a_journal_entry_shows_the_balances_computed_by_hand()
    {
        var (post, text, file) = await Business("Hand shop");
        var (sales, rent) = (Account(file, "Sales").ToString(), Account(file, "Rent").ToString());
        var customer = await post("/customer-form", [("Name", "Kappa")]);
        var bank = await post("/bank-account-form", [("Name", "Main bank"), ("StartingBalance", "1000")]);
        var invoice = await post("/sales-invoice-form", [("IssueDate", "2026-03-01"), ("Reference", "S-1"), ("To", customer), ("Lines[0].Qty", "2"), ("Lines[0].Amount", "100"), ("Lines[0].Account", sales)]);
        await post("/receipt-form", [("Date", "2026-03-05"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", invoice), ("Lines[0].Amount", "120")]);
        await post("/payment-form", [("Date", "2026-03-10"), ("BankAccount", bank), ("Payee", "Landlord"), ("Lines[0].Account", rent), ("Lines[0].Amount", "300")]);
        // The customer paid 50 of the rent: a credit to its account, which goes to its open invoice.
        await post("/journal-entry-form", [("Date", "2026-03-15"), ("Narration", "Rent paid by Kappa"), ("Lines[0].Account", rent), ("Lines[0].Debit", "50"),
            ("Lines[1].Account", Manager.Model.ChartOfAccounts.AccountsReceivable.ToString()), ("Lines[1].AccountsReceivableCustomer", customer), ("Lines[1].Credit", "50")]);

        // Bank 1000 + 120 - 300; the invoice 200 - 120 - 50; rent 300 + 50.
        var summary = await text("/summary");
        Assert.Matches(@"Cash at bank\s+820\.00", summary);
        Assert.Matches(@"Accounts receivable\s+30\.00", summary);
        Assert.Matches(@"Sales\s+200\.00", summary);
        Assert.Matches(@"Rent\s+350\.00", summary);
        Assert.Matches(@"S-1\s+Kappa\s+200\.00\s+30\.00", await text("/sales-invoices"));
    }

    [Fact]
    public async Task Tax_is_split_off_to_tax_payable_and_an_inventory_item_sold_moves_its_average_cost_out_of_stock()
    {
        var (post, text, file) = await Business("Taxed stock shop");
        var gst = Guid.NewGuid();
        new ObjectStore().Put(file, new Manager.Model.TaxCode { Key = gst, Name = "GST", Components = [new() { Rate = 10 }] });
        var sales = Account(file, "Sales").ToString();
        var customer = await post("/customer-form", [("Name", "Lambda")]);
        var supplier = await post("/supplier-form", [("Name", "Mu")]);
        var widget = await post("/inventory-item-form", [("Name", "Widget")]);
        await post("/purchase-invoice-form", [("IssueDate", "2026-04-01"), ("From", supplier), ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "4")]);
        await post("/purchase-invoice-form", [("IssueDate", "2026-04-02"), ("From", supplier), ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "6")]);
        await post("/sales-invoice-form", [("IssueDate", "2026-04-03"), ("To", customer), ("Lines[0].Item", widget), ("Lines[0].Qty", "4"), ("Lines[0].Amount", "12"),
            ("Lines[1].Account", sales), ("Lines[1].Amount", "100"), ("Lines[1].TaxCode", gst.ToString())]);

        // 20 bought for 100 (5 each); 4 sold cost 20. The customer owes 48 + 110, of which 10 is tax.
        var summary = await text("/summary");
        Assert.Matches(@"Accounts receivable\s+158\.00", summary);
        Assert.Matches(@"Tax payable\s+-?10\.00", summary);
        Assert.Matches(@"Sales\s+100\.00", summary);
        Assert.Matches(@"Inventory on hand\s+80\.00", summary);
        Assert.Matches(@"Inventory sales\s+48\.00", summary);
        Assert.Matches(@"Inventory - cost\s+20\.00", summary);
    }

    [Fact]
    public async Task An_overpayment_becomes_the_customers_credit_and_settles_its_next_invoice_and_a_credit_note_its_invoice()
    {
        var (post, text, file) = await Business("Credit shop");
        var sales = Account(file, "Sales").ToString();
        var customer = await post("/customer-form", [("Name", "Nu")]);
        var bank = await post("/bank-account-form", [("Name", "Main bank")]);
        var first = await post("/sales-invoice-form", [("IssueDate", "2026-05-01"), ("Reference", "A"), ("To", customer), ("Lines[0].Account", sales), ("Lines[0].Amount", "100")]);
        await post("/receipt-form", [("Date", "2026-05-02"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", first), ("Lines[0].Amount", "130")]);
        await post("/sales-invoice-form", [("IssueDate", "2026-05-03"), ("Reference", "B"), ("To", customer), ("Lines[0].Account", sales), ("Lines[0].Amount", "50")]);
        var third = await post("/sales-invoice-form", [("IssueDate", "2026-05-04"), ("Reference", "C"), ("To", customer), ("Lines[0].Account", sales), ("Lines[0].Amount", "40")]);
        await post("/credit-note-form", [("IssueDate", "2026-05-05"), ("Reference", "CN-1"), ("To", customer), ("SalesInvoice", third), ("Lines[0].Account", sales), ("Lines[0].Amount", "15")]);

        // The 30 overpaid on A goes to B (20 left); C is credited 15 (25 left).
        var invoices = await text("/sales-invoices");
        Assert.Matches(@"\sA\s+Nu\s+100\.00\s+0\.00", invoices);
        Assert.Matches(@"\sB\s+Nu\s+50\.00\s+20\.00", invoices);
        Assert.Matches(@"\sC\s+Nu\s+40\.00\s+25\.00", invoices);
        Assert.Matches(@"Accounts receivable\s+45\.00", await text("/summary"));
    }
}
