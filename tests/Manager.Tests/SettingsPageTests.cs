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
        Assert.Matches("Main bank</td><td[^>]*><a[^>]*>€250.00", await admin.GetStringAsync("/summary?FileID=" + file));
    }

    [Fact]
    public async Task A_footer_saved_in_the_settings_shows_on_the_sales_invoice_it_is_chosen_for()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Footer shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Footer shop").Key;
        var q = "?FileID=" + file;
        Assert.Contains("New Footer", await admin.GetStringAsync("/sales-invoice-footers" + q));
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/sales-invoice-footer-form" + q, Form(("Name", ""), ("Content", "x")))).StatusCode);
        var footer = await (await admin.PostAsync("/sales-invoice-footer-form" + q, Form(("Name", "Bank details"), ("Content", "Pay to IBAN 123")))).Content.ReadAsStringAsync();
        Assert.Contains("Bank details", await admin.GetStringAsync("/sales-invoice-footers" + q));

        var customer = await (await admin.PostAsync("/customer-form" + q, Form(("Name", "Gamma")))).Content.ReadAsStringAsync();
        Assert.Contains("Bank details", await admin.GetStringAsync("/sales-invoice-form" + q));
        var invoice = await (await admin.PostAsync("/sales-invoice-form" + q, Form(("IssueDate", "2026-04-01"), ("To", customer), ("Footer", footer)))).Content.ReadAsStringAsync();
        Assert.Contains("Pay to IBAN 123", await admin.GetStringAsync("/sales-invoice-view?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file.ToString("N"))) + "&Key=" + invoice));
    }

    [Fact]
    public async Task The_start_date_and_the_logo_are_saved_and_the_logo_is_served_back()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Logo shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Logo shop").Key;
        var key = Manager.Serialization.StartDate.ToString();
        Assert.Contains("Start Date", await admin.GetStringAsync("/start-date-form?FileID=" + file + "&Key=" + key));
        await admin.PostAsync("/start-date-form?FileID=" + file + "&Key=" + key, Form(("Key", key), ("Date", "2026-01-01")));
        Assert.Equal(new DateTime(2026, 1, 1), new ObjectStore().Get(file).OfType<Manager.Model.StartDate>().Single().Date);

        var upload = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 0x89, 0x50, 0x4e, 0x47 }) { Headers = { ContentType = new("image/png") } }, "File", "logo.png" } };
        Assert.Equal(HttpStatusCode.Redirect, (await admin.PostAsync("/business-logo-form?FileID=" + file, upload)).StatusCode);
        var logo = new ObjectStore().Get(file).OfType<Manager.Model.Logo>().Single();
        Assert.Contains("/business-logo?", await admin.GetStringAsync("/business-logo-form?FileID=" + file));
        var served = await admin.GetAsync("/business-logo?FileID=" + file + "&Key=" + logo.Key);
        Assert.Equal("image/png", served.Content.Headers.ContentType?.MediaType);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4e, 0x47 }, await served.Content.ReadAsByteArrayAsync());

        // The logo heads the business's sales invoices.
        var customer = await (await admin.PostAsync("/customer-form?FileID=" + file, Form(("Name", "Delta")))).Content.ReadAsStringAsync();
        var invoice = await (await admin.PostAsync("/sales-invoice-form?FileID=" + file, Form(("IssueDate", "2026-04-01"), ("To", customer)))).Content.ReadAsStringAsync();
        var view = await admin.GetStringAsync("/sales-invoice-view?FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(file.ToString("N"))) + "&Key=" + invoice);
        Assert.Matches("<img [^>]*src=\"/business-logo\\?", view);
    }

    [Fact]
    public async Task A_theme_saved_writes_its_preview_through_its_liquid_template()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Theme shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Theme shop").Key;
        Assert.Contains("ace/ace.js", await admin.GetStringAsync("/theme-form" + q));
        var liquid = "<h1>{{ title }}</h1>{% for f in fields %}[{{ f.label }}]{% endfor %}<p>{{ recipient.name | upcase }}</p>{{ table.totals[2].number | times: 2 }}";
        var key = await (await admin.PostAsync("/theme-form" + q, Form(("Name", "Plain"), ("Template", liquid)))).Content.ReadAsStringAsync();
        Assert.Contains("Plain", await admin.GetStringAsync("/themes" + q));

        var preview = await admin.GetStringAsync("/theme-view" + q + "&Key=" + key + "&Template=" + key);
        Assert.Contains("<h1>Lorem Ipsum</h1>[Reference][Date]<p>NORTHWIND TRADERS</p>246.44", preview);
        // Without a theme the plain sheet is written.
        Assert.Contains("Northwind Traders</div>", await admin.GetStringAsync("/theme-view" + q + "&Key=" + key));
    }

    [Fact]
    public async Task A_receipt_rule_is_prefilled_from_an_imported_receipt_listed_and_deleted_in_a_batch()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Rule shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Rule shop").Key;
        var bank = await (await admin.PostAsync("/bank-account-form" + q, Form(("Name", "Rule bank")))).Content.ReadAsStringAsync();
        var prefilled = await admin.GetStringAsync("/receipt-rule-form" + q + "&BankAccount=" + bank + "&Description=STRIPE%20PAYOUT");
        Assert.Contains("value=\"STRIPE PAYOUT\"", prefilled);
        Assert.Matches("<option value=\"" + bank + "\" selected", prefilled);

        var rule = await (await admin.PostAsync("/receipt-rule-form" + q, Form(("IfBankAccountIs", bank), ("Conditions[0].AndDescriptionContains", "PAYOUT"), ("Payer", "Card processor")))).Content.ReadAsStringAsync();
        var list = await admin.GetStringAsync("/receipt-rules" + q);
        Assert.Contains("Card processor", list);
        Assert.Contains("Rule bank", list);
        Assert.Contains("/receipt-rule-batch-operations?", list);

        Assert.Equal("1", await (await admin.PostAsync("/receipt-rule-batch-operations" + q, Form(("Keys", rule)))).Content.ReadAsStringAsync());
        Assert.DoesNotContain("Card processor", await admin.GetStringAsync("/receipt-rules" + q));
    }

    [Fact]
    public async Task A_control_account_is_saved_from_its_form_and_one_without_a_name_is_refused()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Control shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Control shop").Key;
        Assert.Contains("name=\"Code\"", await admin.GetStringAsync("/control-account-for-customers-form?FileID=" + file));
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/control-account-for-customers-form?FileID=" + file, Form(("Name", ""), ("Code", "1100")))).StatusCode);
        await admin.PostAsync("/control-account-for-customers-form?FileID=" + file, Form(("Name", "Trade debtors"), ("Code", "1100")));
        Assert.Equal("1100", new ObjectStore().Get(file).OfType<Manager.Model.ControlAccountForCustomers>().Single().Code);
    }
}

[Collection("server")]
public sealed class CurrencyAndEmailTemplatePageTests(ServerFixture server)
{
    [Fact]
    public async Task A_foreign_currency_is_listed_greyed_when_inactive_and_deleted_through_its_batch_page()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Currency shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Currency shop").Key;
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync("/foreign-currency-form" + q, Form(("Code", "CHF"), ("Name", "")))).StatusCode);
        var key = await (await admin.PostAsync("/foreign-currency-form" + q, Form(("Code", "CHF"), ("Name", "Swiss franc"), ("Inactive", "true")))).Content.ReadAsStringAsync();
        var list = await admin.GetStringAsync("/foreign-currencies" + q);
        Assert.Matches("<tr style=\"color: #999\">.*Swiss franc", list);
        Assert.Contains("/foreign-currency-batch-operations" + q, list);
        Assert.Equal("1", await (await admin.PostAsync("/foreign-currency-batch-operations" + q, Form(("Keys", key)))).Content.ReadAsStringAsync());
        Assert.DoesNotContain("Swiss franc", await admin.GetStringAsync("/objects" + q));
    }

    [Fact]
    public async Task An_email_template_is_saved_from_its_form()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Template shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Template shop").Key;
        await admin.PostAsync("/email-template-for-sales-invoice-form?FileID=" + file, Form(("Subject", "Your invoice"), ("Body", "Attached.")));
        Assert.Equal("Attached.", new ObjectStore().Get(file).OfType<Manager.Model.EmailTemplateForSalesInvoice>().Single().Body);
        Assert.Contains("Your invoice", await admin.GetStringAsync("/objects?FileID=" + file));
    }
}

[Collection("server")]
public sealed class NamedSettingsPageTests(ServerFixture server)
{
    async Task<(HttpClient admin, Guid file, string q)> Business(string name)
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", name)));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == name).Key;
        return (admin, file, "?FileID=" + file);
    }

    [Fact]
    public async Task Tracking_codes_payers_and_members_saved_from_their_forms_show_in_their_lists()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Named shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Named shop").Key;
        // The knockout form: the stored code loads into the view model; its hidden fields post it back by name.
        var key = await (await admin.PostAsync("/tracking-code-form" + q, Form(("Name", "Project")))).Content.ReadAsStringAsync();
        var page = await admin.GetStringAsync("/tracking-code-form" + q + "&Key=" + key);
        Assert.Contains("viewModel.Name(\"Project\");", page);
        Assert.Contains("attr: { name: &#39;Name&#39; }, value: Name", page);
        await admin.PostAsync("/tracking-code-form" + q + "&Key=" + key, Form(("Name", "Project X"), ("Key", key)));
        await admin.PostAsync("/expense-claims-payer-form" + q, Form(("Name", "Dana")));
        await admin.PostAsync("/member-form" + q, Form(("Name", "Partner A")));
        await admin.PostAsync("/member-sub-account-form" + q, Form(("Name", "Drawings")));
        Assert.Contains("Project X", await admin.GetStringAsync("/tracking-codes" + q));
        Assert.Single(new ObjectStore().Get(Guid.Parse(q.Substring(8))).OfType<Manager.Model.TrackingCode>());
        Assert.Contains("Dana", await admin.GetStringAsync("/expense-claims-payers" + q));
        var members = await admin.GetStringAsync("/capital-accounts" + q);
        Assert.Contains("Partner A", members);
        Assert.Contains("Drawings", members);
    }

    [Fact]
    public async Task Opening_balances_of_a_bank_account_a_member_retained_earnings_tax_payable_and_a_ledger_account_show_on_the_starting_balances()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Opening shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Opening shop").Key;
        var start = Manager.Serialization.StartDate.ToString();
        await admin.PostAsync("/start-date-form" + q + "&Key=" + start, Form(("Key", start), ("Date", "2026-01-01")));
        var member = await (await admin.PostAsync("/member-form" + q, Form(("Name", "Partner B")))).Content.ReadAsStringAsync();
        Assert.Contains("select2value: OpeningBalanceType", await admin.GetStringAsync("/capital-account-opening-balance-form" + q + "&Key=" + member));
        await admin.PostAsync("/capital-account-opening-balance-form" + q + "&Key=" + member, Form(("Key", member), ("Name", "Partner B"), ("OpeningBalance", "500"), ("OpeningBalanceType", "Credit")));
        var retained = Manager.Model.ChartOfAccounts.RetainedEarnings.ToString();
        await admin.PostAsync("/retained-earnings-opening-balance-form" + q + "&Key=" + retained, Form(("Key", retained), ("OpeningBalance", "300"), ("OpeningBalanceType", "Debit")));
        var bank = await (await admin.PostAsync("/bank-account-form" + q, Form(("Name", "Main bank")))).Content.ReadAsStringAsync();
        Assert.Contains("value: StartingBalance", await admin.GetStringAsync("/bank-account-opening-balance-form" + q + "&Key=" + bank));
        await admin.PostAsync("/bank-account-opening-balance-form" + q + "&Key=" + bank, Form(("Key", bank), ("Name", "Main bank"), ("StartingBalance", "100")));
        var tax = Manager.Model.ChartOfAccounts.TaxLiability.ToString();
        await admin.PostAsync("/tax-payable-opening-balance-form" + q + "&Key=" + tax, Form(("Key", tax), ("OpeningBalance", "40"), ("OpeningBalanceType", "Credit")));
        var loans = Guid.NewGuid();
        new ObjectStore().Put(Guid.Parse(q[8..]), new Manager.Model.BalanceSheetAccount { Key = loans, Name = "Loans" });
        Assert.Contains("data-bind=\"value: OpeningBalance\"", await admin.GetStringAsync("/general-ledger-account-opening-balance-form" + q + "&Key=" + loans));
        await admin.PostAsync("/general-ledger-account-opening-balance-form" + q + "&Key=" + loans, Form(("Key", loans.ToString()), ("Name", "Loans"), ("OpeningBalance", "60"), ("OpeningBalanceType", "Credit")));

        var text = System.Text.RegularExpressions.Regex.Replace(await admin.GetStringAsync("/starting-balances" + q), "<[^>]+>", " ");
        Assert.Matches(@"Capital accounts\s+-?\s+500\.00", text);
        Assert.Matches(@"Cash at bank\s+100\.00", text);
        Assert.Matches(@"Retained earnings\s+200\.00", text);
        Assert.Matches(@"Tax payable\s+-?\s+40\.00", text);
        Assert.Matches(@"Loans\s+-?\s+60\.00", text);
        Assert.Matches(@"Suspense\s+300\.00", text);
        Assert.Contains("Partner B", await admin.GetStringAsync("/capital-accounts" + q));
    }

    [Fact]
    public async Task The_sales_quote_tax_inclusive_default_is_the_sales_invoice_one_and_the_debit_note_one_the_purchase_order_one()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Tax default shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Tax default shop").Key;
        var key = Guid.NewGuid().ToString();
        Assert.Contains("checked: Value", await admin.GetStringAsync("/credit-note-amounts-tax-inclusive-default-form?FileID=" + file));
        await admin.PostAsync("/sales-quote-amounts-tax-inclusive-default-form?FileID=" + file + "&Key=" + key, Form(("Key", key), ("Value", "true")));
        Assert.True(new ObjectStore().Get(file).OfType<Manager.Model.SalesInvoiceAmountsTaxInclusiveDefault>().Single().Value);
        Assert.Contains("checked: Value", await admin.GetStringAsync("/debit-notes-amounts-tax-inclusive-default-form?FileID=" + file));
        await admin.PostAsync("/debit-notes-amounts-tax-inclusive-default-form?FileID=" + file + "&Key=" + key, Form(("Key", key), ("Value", "true")));
        Assert.True(new ObjectStore().Get(file).OfType<Manager.Model.PurchaseOrderAmountsTaxInclusiveDefault>().Single().Value);
    }

    [Fact]
    public async Task A_payslip_earnings_item_is_saved_with_its_account()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Payroll shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Payroll shop").Key;
        var page = await admin.GetStringAsync("/payslip-earnings-item-form?FileID=" + file);
        Assert.Contains("Name</label>", page);
        Assert.Contains("<option", page);
        var account = Guid.NewGuid().ToString();
        await admin.PostAsync("/payslip-earnings-item-form?FileID=" + file, Form(("Name", "Overtime"), ("Account", account)));
        Assert.Equal(account, new ObjectStore().Get(file).OfType<Manager.Model.PayslipEarningsItem>().Single().Account.ToString());
    }

    [Fact]
    public async Task Find_and_merge_keeps_one_payslip_item_of_a_name_and_points_the_payslips_at_it()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Merge payroll shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Merge payroll shop").Key;
        var q = "?FileID=" + file;
        var items = new List<Guid>();
        foreach (var name in new[] { "Bonus", "Bonus", "Overtime" })
            items.Add(Guid.Parse(await (await admin.PostAsync("/payslip-earnings-item-form" + q, Form(("Name", name)))).Content.ReadAsStringAsync()));
        var payslip = new Manager.Model.Payslip { Key = Guid.NewGuid(), Earnings = [new() { Item = items[1] }, new() { Item = items[2] }] };
        new ObjectStore().Put(file, payslip);

        var merged = await admin.GetAsync("/payslip-items-find-and-merge" + q);
        Assert.Equal("/payslip-items" + q, merged.Headers.Location?.ToString());
        var kept = new ObjectStore().Get(file).OfType<Manager.Model.PayslipEarningsItem>().Where(x => x.Name == "Bonus").Select(x => x.Key).Single();
        Assert.Equal(new Guid?[] { kept, items[2] }, new ObjectStore().Get(file).OfType<Manager.Model.Payslip>().Single().Earnings.Select(x => x.Item));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(await admin.GetStringAsync("/payslip-items" + q), "Bonus"));
    }

    [Fact]
    public async Task Exchange_rates_saved_are_listed_by_date_and_the_starting_rate_holds_before_them()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Rates shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Rates shop").Key;
        var q = "?FileID=" + file;
        var key = Manager.Serialization.BaseCurrency.ToString();
        await admin.PostAsync("/base-currency-form" + q + "&Key=" + key, Form(("Key", key), ("Currency", Manager.Model.Master.Currencies.All.Single(x => x.Code == "EUR").Key.ToString())));
        var usd = await (await admin.PostAsync("/foreign-currency-form" + q, Form(("Code", "USD"), ("Name", "US dollar"), ("StartingExchangeRate", "1.05")))).Content.ReadAsStringAsync();
        await admin.PostAsync("/start-date-form" + q + "&Key=" + Manager.Serialization.StartDate, Form(("Key", Manager.Serialization.StartDate.ToString()), ("Date", "2026-01-01")));
        Assert.Contains("1 EUR =", await admin.GetStringAsync("/exchange-rate-form" + q));
        await admin.PostAsync("/exchange-rate-form" + q, Form(("Date", "2026-03-01"), ("Rates", "1"), ("Rates[0].Currency", usd), ("Rates[0].Rate", "1.10")));

        var list = System.Text.RegularExpressions.Regex.Replace(await admin.GetStringAsync("/exchange-rates" + q), "<[^>]+>", " ");
        Assert.Matches(@"3/1/2026\s+1\.10", list);
        Assert.Matches(@"1/1/2026\s+1\.05", list);
    }

    [Fact]
    public async Task Recurring_journal_entries_and_purchase_invoices_are_listed_with_their_interval_and_a_journal_entry_flagged_when_due_after_its_end()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Recurring shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Recurring shop").Key;
        await admin.PostAsync("/recurring-journal-entry-form" + q, Form(("Narration", "Depreciation"), ("NextIssueDate", "2026-06-01"), ("Interval", "2"), ("PeriodType", "Week"), ("ExpirationType", "Date"), ("UntilDate", "2026-05-01")));

        var list = await admin.GetStringAsync("/recurring-journal-entries" + q);
        Assert.Contains("Every 2 Week", list);
        Assert.Matches("color: #dc2626\">6/1/2026", list);

        var supplier = await (await admin.PostAsync("/supplier-form" + q, Form(("Name", "Landlord"), ("Code", "L1")))).Content.ReadAsStringAsync();
        await admin.PostAsync("/recurring-purchase-invoice-form" + q, Form(("Supplier", supplier), ("NextIssueDate", "2026-07-01"), ("Interval", "1"), ("PeriodType", "Month"),
            ("Lines[0].Qty", "2"), ("Lines[0].Amount", "100"), ("Lines[1].Amount", "50")));
        Assert.Matches(@"L1 - Landlord\s+7/1/2026\s+Every 1 Month\s+250\.00", System.Text.RegularExpressions.Regex.Replace(await admin.GetStringAsync("/recurring-purchase-invoices" + q), "<[^>]+>", " "));
    }

    [Fact]
    public async Task A_recurring_sales_invoice_is_listed_every_so_many_weeks_and_starts_with_the_default_notes()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Recurring sales shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Recurring sales shop").Key;
        var customer = await (await admin.PostAsync("/customer-form" + q, Form(("Name", "Acme")))).Content.ReadAsStringAsync();
        var key = await (await admin.PostAsync("/recurring-sales-invoice-form" + q, Form(("NextInvoice", "2026-08-01"), ("PeriodNumber", "2"), ("PeriodType", "Week"),
            ("To", customer), ("InvoiceSummary", "Hosting"), ("Lines[0].Qty", "3"), ("Lines[0].Amount", "40")))).Content.ReadAsStringAsync();
        Assert.Matches(@"Acme\s+Hosting\s+8/1/2026\s+Every 2 Weeks", System.Text.RegularExpressions.Regex.Replace(await admin.GetStringAsync("/recurring-sales-invoices" + q), "<[^>]+>", " "));
        Assert.Contains("Lines()[0].Amount(\"40.00\")", await admin.GetStringAsync("/recurring-sales-invoice-form" + q + "&Key=" + key));

        var notes = Manager.Serialization.SalesInvoiceDefaultNotes.ToString();
        await admin.PostAsync("/sales-invoice-default-notes-form" + q + "&Key=" + notes, Form(("Key", notes), ("Value", "Thank you")));
        Assert.Contains("viewModel.Notes(\"Thank you\")", await admin.GetStringAsync("/recurring-sales-invoice-form" + q));
    }

    [Fact]
    public async Task The_default_quote_notes_saved_start_a_new_sales_quote()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Quote defaults shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Quote defaults shop").Key;
        var (notes, heading) = (Manager.Serialization.SalesQuoteDefaultNotes.ToString(), Manager.Serialization.SalesQuoteDefaultHeading.ToString());
        Assert.Contains("placeholder=\"Quote\"", await admin.GetStringAsync("/sales-quote-default-heading-form?FileID=" + file + "&Key=" + heading));
        await admin.PostAsync("/sales-quote-default-heading-form?FileID=" + file + "&Key=" + heading, Form(("Key", heading), ("Value", "Proposal")));
        await admin.PostAsync("/sales-quote-default-notes-form?FileID=" + file + "&Key=" + notes, Form(("Key", notes), ("Value", "Valid for 30 days")));

        Assert.Equal("Proposal", new ObjectStore().Get(file).OfType<Manager.Model.SalesQuoteDefaultHeading>().Single().Value);
        Assert.Contains("Valid for 30 days", await admin.GetStringAsync("/sales-quote-form?FileID=" + file));
    }

    [Fact]
    public async Task A_custom_field_saved_shows_on_the_customer_statement_and_line_fields_get_no_style()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Custom field shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Custom field shop").Key;
        var q = "?FileID=" + file;
        var type = Manager.Serialization.Customer.ToString();
        Assert.Contains("Show Custom Field as Column", await admin.GetStringAsync("/custom-field-form" + q + "&Type=" + type));
        Assert.DoesNotContain("Show Custom Field as Column", await admin.GetStringAsync("/custom-field-form" + q + "&Type=" + Manager.Serialization.GetGuidByType(typeof(Manager.Model.JournalEntry.Line))));
        var field = await (await admin.PostAsync("/custom-field-form" + q, Form(("Name", "VAT number"), ("Type", type), ("DisplayOnView", "true"), ("FieldType", "DropdownList")))).Content.ReadAsStringAsync();
        Assert.Equal(Manager.Model.Enums.CustomFieldStyle.List, new ObjectStore().Get(file).OfType<Manager.Model.CustomField>().Single().FieldType);
        Assert.Contains("VAT number", await admin.GetStringAsync("/custom-fields" + q + "&Type=" + type));

        var customer = new Manager.Model.Customer { Key = Guid.NewGuid(), Name = "Eta", CustomFields = new() { [Guid.Parse(field)] = "DE123" } };
        new ObjectStore().Put(file, customer);
        Assert.Matches("VAT number.*DE123", await admin.GetStringAsync("/customer-statement" + q + "&Key=" + customer.Key + "&To=2026-03-31"));
    }

    [Fact]
    public async Task An_extension_saved_by_an_administrator_is_listed_and_its_view_shows_its_name_and_leads_to_its_form_and_a_restricted_user_makes_none()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Extensions shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Extensions shop").Key;
        var key = await (await admin.PostAsync("/extension-form" + q, Form(("Name", "Stock ticker"), ("Inactive", "true")))).Content.ReadAsStringAsync();

        var list = await admin.GetStringAsync("/extensions" + q);
        var view = await admin.GetStringAsync(System.Text.RegularExpressions.Regex.Match(list, "href=\"(/extension-view[^\"]+)\"").Groups[1].Value.Replace("&amp;", "&"));
        Assert.Matches(">Stock ticker<", view);
        Assert.Contains("/extension-form" + q + "&amp;Key=" + key, view);

        // Only an administrator may make one: a restricted user's post stores nothing.
        await admin.PostAsync("/users", Form(("Name", "Ext Clerk"), ("Username", "extclerk"), ("Password", "pw"), ("Type", "Restricted"), ("Businesses", q[8..])));
        var clerk = server.Client();
        await clerk.PostAsync("/login", Form(("Username", "extclerk"), ("Password", "pw")));
        await clerk.PostAsync("/extension-form" + q, Form(("Name", "Sneaky")));
        Assert.Equal(new[] { "Stock ticker" }, new ObjectStore().Get(Guid.Parse(q[8..])).OfType<Manager.Model.Extension>().Select(x => x.Name));
    }

    [Fact]
    public async Task A_built_in_account_goes_by_the_name_and_starting_balance_of_its_control_account_form_and_tax_codes_are_offered_by_rate()
    {
        var (admin, file, q) = await Business("Chart shop");
        var start = Manager.Serialization.StartDate.ToString();
        await admin.PostAsync("/start-date-form" + q + "&Key=" + start, Form(("Key", start), ("Date", "2026-01-01")));
        var retained = Manager.Model.ChartOfAccounts.RetainedEarnings.ToString();
        Assert.Matches("(?s)textInput: Name.*select2data: Group.*checked: HasStartingBalance.*Starting balance as at 1/1/2026.*value: StartingBalance\"", await admin.GetStringAsync("/balance-sheet-control-account-form" + q + "&Key=" + retained));
        var saved = await admin.PostAsync("/balance-sheet-control-account-form" + q + "&Key=" + retained, Form(("Key", retained), ("Name", "Owners equity"), ("HasStartingBalance", "true"), ("StartingBalanceType", "Credit"), ("StartingBalance", "250")));
        Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
        // 250 credit on the renamed account, its other side in suspense.
        var text = System.Text.RegularExpressions.Regex.Replace(await admin.GetStringAsync("/starting-balances" + q), "<[^>]+>", " ");
        Assert.Matches(@"Suspense\s+250\.00.*Owners equity\s+250\.00", text);
        Assert.Matches("Owners equity</td><td[^>]*><a[^>]*>250.00", await admin.GetStringAsync("/summary" + q));

        new ObjectStore().PutMany(file, new Manager.Model.Object[] { new Manager.Model.TaxCode { Key = Guid.NewGuid(), Name = "GST 10%", Components = [new() { Rate = 10 }] }, new Manager.Model.TaxCode { Key = Guid.NewGuid(), Name = "VAT 20%", Components = [new() { Rate = 20 }] } });
        var form = await admin.GetStringAsync("/profit-and-loss-statement-control-account-form" + q + "&Key=" + Manager.Model.ChartOfAccounts.InventorySales);
        Assert.Matches("(?s)class=\"form-group\".*select2data: TaxCode\" data-placeholder=\"No tax\"><option></option><option[^>]*>VAT 20%</option><option[^>]*>GST 10%</option>", form);
        // The income account invoiced billable expenses are recharged to takes a tax code too.
        Assert.Contains("select2data: TaxCode", await admin.GetStringAsync("/profit-and-loss-statement-control-account-form" + q + "&Key=" + Manager.Model.ChartOfAccounts.DisbursementsIncome));
    }

    [Fact]
    public async Task Opening_balances_of_advance_payments_a_purchase_invoice_an_item_and_a_fixed_asset_show_on_the_starting_balances()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Advance shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Advance shop").Key;
        async Task<string> Post(string page, params (string, string)[] fields) => await (await admin.PostAsync(page + q + (fields.Length > 0 && fields[0].Item1 == "Key" ? "&Key=" + fields[0].Item2 : ""), Form(fields))).Content.ReadAsStringAsync();
        var customer = await Post("/customer-form", ("Name", "Gamma"));
        var supplier = await Post("/supplier-form", ("Name", "Delta"));
        var invoice = await Post("/purchase-invoice-form", ("IssueDate", "2025-12-20"), ("Reference", "P-0"), ("From", supplier));
        var item = await Post("/inventory-item-form", ("Name", "Widget"), ("PurchasePrice", "4"));
        var van = Guid.NewGuid().ToString();
        new ObjectStore().Put(Guid.Parse(q[8..]), new Manager.Model.FixedAsset { Key = Guid.Parse(van), Name = "Van" });

        // The item's form starts at its purchase price and totals quantity times price as it is typed.
        Assert.Contains("FormattedOpeningBalanceTotal = ko.computed", await admin.GetStringAsync("/inventory-item-opening-balance-form" + q + "&Key=" + item));
        await Post("/customer-advance-payment-opening-balance-form", ("Key", customer), ("Name", "Gamma"), ("StartingBalance", "30"));
        await Post("/supplier-advance-payment-opening-balance-form", ("Key", supplier), ("Name", "Delta"), ("StartingBalance", "20"));
        await Post("/purchase-invoice-opening-balance-form", ("Key", invoice), ("IssueDate", "2025-12-20"), ("From", supplier), ("ConversionBalance", "70"));
        await Post("/inventory-item-opening-balance-form", ("Key", item), ("Name", "Widget"), ("OpeningBalanceQty", "5"), ("OpeningBalanceUnitPrice", "4"));
        await Post("/fixed-asset-opening-balance-form", ("Key", van), ("Name", "Van"), ("OpeningBalanceForCost", "900"));
        await Post("/fixed-asset-accumulated-depreciation-opening-balance-form", ("Key", van), ("Name", "Van"), ("OpeningBalanceForCost", "900"), ("OpeningBalanceForAccumulatedDepreciation", "300"));

        var text = System.Text.RegularExpressions.Regex.Replace(await admin.GetStringAsync("/starting-balances" + q), "<[^>]+>", " ");
        Assert.Matches(@"Accounts receivable\s+30\.00", text);
        Assert.Matches(@"Inventory on hand\s+20\.00", text);
        Assert.Matches(@"Fixed assets, at cost\s+900\.00", text);
        Assert.Matches(@"Fixed assets, accumulated depreciation\s+300\.00", text);
        Assert.Matches(@"Accounts payable\s+50\.00", text);
        Assert.Matches(@"Suspense\s+540\.00", text);
        Assert.DoesNotContain("Starting balance", await admin.GetStringAsync("/customer-form" + q + "&Key=" + customer));
    }
}
