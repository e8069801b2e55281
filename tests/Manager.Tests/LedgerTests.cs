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
            var response = await admin.PostAsync(page + (page.Contains('?') ? "&" : "?") + "FileID=" + file, Form(fields));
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
        await post("/bank-receipt-form", [("Date", "2026-03-05"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", invoice), ("Lines[0].Amount", "120")]);
        await post("/bank-payment-form", [("Date", "2026-03-10"), ("BankAccount", bank), ("Payee", "Landlord"), ("Lines[0].Account", rent), ("Lines[0].Amount", "300")]);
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
        await post("/bank-receipt-form", [("Date", "2026-05-02"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", first), ("Lines[0].Amount", "130")]);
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

    // Tax: the tax codes (in-built, the business's own, UK VAT flat rate), what the ledger splits off to tax payable, the
    // tax summary's drill-downs and the custom tax report (the VAT return) over the tax audit.

    static readonly string Vat20 = Manager.Model.TaxCodes.VatStandardRate.Key.ToString(), Vat5 = Manager.Model.TaxCodes.VatReducedRate.Key.ToString();
    static readonly string VatReturn = new Manager.Model.VatReturn().UUID.ToString();

    async Task<string> TaxReport(Func<string, (string, string)[], Task<string>> post, Func<string, Task<string>> text, string from, string to, string basis)
    {
        var key = await post("/custom-tax-report-form?Type=" + VatReturn, [("Type", VatReturn), ("From", from), ("To", to), ("AccountingBasis", basis)]);
        return await text("/custom-tax-report-view?Type=" + VatReturn + "&Key=" + key);
    }

    [Fact]
    public async Task Invoices_at_two_in_built_rates_post_their_tax_and_the_tax_summary_and_vat_return_show_it()
    {
        var (post, text, file) = await Business("Two rates shop");
        foreach (var code in new[] { Vat20, Vat5 })
            await post("/in-built-tax-code-form?Key=" + code, []);
        Assert.Matches(@"(?s)VAT 20%\s+20%.*VAT 5%\s+5%.*Select in-built tax code:\s+VAT 0%", await text("/tax-codes"));
        var customer = await post("/customer-form", [("Name", "Omega")]);
        var supplier = await post("/supplier-form", [("Name", "Sigma")]);
        var widget = await post("/inventory-item-form", [("Name", "Widget")]);
        var gadget = await post("/inventory-item-form", [("Name", "Gadget")]);
        await post("/purchase-invoice-form", [("IssueDate", "2026-06-10"), ("From", supplier), ("AmountsIncludeTax", "true"),
            ("Lines[0].Item", widget), ("Lines[0].Qty", "5"), ("Lines[0].Amount", "12"), ("Lines[0].TaxCode", Vat20),
            ("Lines[1].Item", gadget), ("Lines[1].Qty", "2"), ("Lines[1].Amount", "21"), ("Lines[1].TaxCode", Vat5)]);
        await post("/sales-invoice-form", [("IssueDate", "2026-06-12"), ("To", customer),
            ("Lines[0].Item", widget), ("Lines[0].Qty", "1"), ("Lines[0].Amount", "100"), ("Lines[0].TaxCode", Vat20),
            ("Lines[1].Item", gadget), ("Lines[1].Qty", "2"), ("Lines[1].Amount", "100"), ("Lines[1].TaxCode", Vat5)]);

        // Bought with tax 60 (50 + 10) and 42 (40 + 2); sold 100 + 20 and 200 + 10: 30 - 12 payable.
        var summary = await text("/summary");
        Assert.Matches(@"Accounts receivable\s+330\.00", summary);
        Assert.Matches(@"Accounts payable\s+102\.00", summary);
        Assert.Matches(@"Tax payable\s+18\.00", summary);
        Assert.Matches(@"Inventory sales\s+300\.00", summary);
        string Drill(string side, string code) => "/tax-summary-" + side + "-transactions?From=2026-06-01&To=2026-06-30&AccountingBasis=Accrual&TaxCode=" + code;
        Assert.Matches(@"6/12/2026\s+-100\.00", await text(Drill("sales", Vat20)));
        Assert.Matches(@"6/12/2026\s+-200\.00", await text(Drill("sales", Vat5)));
        Assert.Matches(@"6/10/2026\s+50\.00", await text(Drill("purchase", Vat20)));
        Assert.Matches(@"6/10/2026\s+40\.00", await text(Drill("purchase", Vat5)));
        Assert.Matches(@"VAT due on sales\s+30\.00\s+VAT reclaimed on purchases\s+12\.00\s+Net VAT to pay\s+18\.00\s+Total sales excluding VAT\s+300\.00\s+Total purchases excluding VAT\s+90\.00",
            await TaxReport(post, text, "2026-06-01", "2026-06-30", "Accrual"));
    }

    [Fact]
    public async Task A_code_of_components_splits_a_tax_inclusive_amount_by_their_combined_rate_and_a_flat_rate_code_pays_its_flat_rate_of_the_gross()
    {
        var (post, text, file) = await Business("Components shop");
        var split = await post("/tax-code-form", [("Name", "GST split"), ("TaxRateType", "Multiple"), ("Components[0].Name", "State"), ("Components[0].Rate", "6"), ("Components[1].Name", "City"), ("Components[1].Rate", "4")]);
        var flat = Guid.NewGuid();
        new ObjectStore().Put(file, new Manager.Model.CountryUnitedKingdomVatFlatRateTaxCode { Key = flat, Name = "Flat rate", VatRate = 20, FlatRate = 16.5m });
        Assert.Matches(@"(?s)GST split\s+10%.*Flat rate\s+20%", await text("/tax-codes"));
        var customer = await post("/customer-form", [("Name", "Tau")]);
        var widget = await post("/inventory-item-form", [("Name", "Widget")]);
        await post("/sales-invoice-form", [("IssueDate", "2026-07-01"), ("To", customer), ("AmountsIncludeTax", "true"), ("Lines[0].Item", widget), ("Lines[0].Amount", "110"), ("Lines[0].TaxCode", split)]);
        await post("/sales-invoice-form", [("IssueDate", "2026-07-02"), ("To", customer), ("Lines[0].Item", widget), ("Lines[0].Amount", "100"), ("Lines[0].TaxCode", flat.ToString())]);

        // 110 holds 6 + 4 of tax (110 / 110 × 6 and × 4); 100 without tax is charged 120 with VAT, of which 16.5% (19.80) is payable.
        var summary = await text("/summary");
        Assert.Matches(@"Accounts receivable\s+230\.00", summary);
        Assert.Matches(@"Tax payable\s+29\.80", summary);
        Assert.Matches(@"Inventory sales\s+200\.20", summary);
        var taxPayable = await text("/summary-transactions2?Account=" + Manager.Model.ChartOfAccounts.TaxLiability + "&To=2026-12-31");
        Assert.Matches(@"(?s)\s19\.80\s.*\s6\.00\s.*\s4\.00\s", taxPayable);
    }

    [Fact]
    public async Task A_credit_note_counts_against_sales_and_on_the_cash_basis_only_the_received_share_of_an_invoice_counts()
    {
        var (post, text, file) = await Business("Credit and cash shop");
        await post("/in-built-tax-code-form?Key=" + Vat20, []);
        var customer = await post("/customer-form", [("Name", "Upsilon")]);
        var bank = await post("/bank-account-form", [("Name", "Main bank")]);
        var widget = await post("/inventory-item-form", [("Name", "Widget")]);
        var may = await post("/sales-invoice-form", [("IssueDate", "2026-05-10"), ("To", customer), ("Lines[0].Item", widget), ("Lines[0].Amount", "200"), ("Lines[0].TaxCode", Vat20)]);
        await post("/bank-receipt-form", [("Date", "2026-05-20"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", may), ("Lines[0].Amount", "120")]);
        var june = await post("/sales-invoice-form", [("IssueDate", "2026-06-10"), ("To", customer), ("Lines[0].Item", widget), ("Lines[0].Amount", "100"), ("Lines[0].TaxCode", Vat20)]);
        await post("/credit-note-form", [("IssueDate", "2026-06-15"), ("To", customer), ("SalesInvoice", june), ("Lines[0].Item", widget), ("Lines[0].Amount", "50"), ("Lines[0].TaxCode", Vat20)]);

        // June: 100 sold with 20 VAT, 50 credited with 10. May on the cash basis: 120 of the 240 received, half of 200 and of 40.
        Assert.Matches(@"(?s)VAT due on sales\s+10\.00.*Total sales excluding VAT\s+50\.00", await TaxReport(post, text, "2026-06-01", "2026-06-30", "Accrual"));
        Assert.Matches(@"6/15/2026\s+50\.00", await text("/tax-summary-sales-transactions?From=2026-06-01&To=2026-06-30&AccountingBasis=Accrual&TaxCode=" + Vat20));
        Assert.Matches(@"(?s)VAT due on sales\s+20\.00.*Total sales excluding VAT\s+100\.00", await TaxReport(post, text, "2026-05-01", "2026-05-31", "Cash"));
    }
}
