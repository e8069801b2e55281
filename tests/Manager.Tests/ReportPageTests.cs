using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

[Collection("server")]
public sealed class ReportPageTests(ServerFixture server)
{
    [Fact]
    public async Task The_cash_summary_saved_shows_the_cash_in_and_out_of_each_period_and_an_unknown_one_goes_back_to_the_list()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Report shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Report shop").Key;
        var q = "?FileID=" + file;
        var bank = await (await admin.PostAsync("/bank-account-form" + q, Form(("Name", "Main bank"), ("StartingBalance", "1000")))).Content.ReadAsStringAsync();
        var (sales, rent) = (Guid.NewGuid(), Guid.NewGuid());
        new ObjectStore().PutMany(file, new Manager.Model.Object[] { new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" }, new Manager.Model.ProfitAndLossStatementAccount { Key = rent, Name = "Rent" } });
        await admin.PostAsync("/bank-receipt-form" + q, Form(("Date", "2026-03-05"), ("BankAccount", bank), ("Lines[0].Amount", "60"), ("Lines[0].Account", sales.ToString())));
        await admin.PostAsync("/bank-receipt-form" + q, Form(("Date", "2026-02-10"), ("BankAccount", bank), ("Lines[0].Amount", "5"), ("Lines[0].Account", sales.ToString())));
        await admin.PostAsync("/bank-payment-form" + q, Form(("Date", "2026-03-10"), ("BankAccount", bank), ("Lines[0].Amount", "25"), ("Lines[0].Account", rent.ToString())));

        var report = await (await admin.PostAsync("/cash-summary-form" + q, Form(("Title", "Q1 cash"), ("Footer", "Checked"),
            ("Periods[0].From", "2026-03-01"), ("Periods[0].To", "2026-03-31"), ("Periods[1].From", "2026-02-01"), ("Periods[1].To", "2026-02-28")))).Content.ReadAsStringAsync();
        Assert.Contains("/cash-summary-view?", await admin.GetStringAsync("/cash-summary-list" + q));
        var text = Regex.Replace(await admin.GetStringAsync("/cash-summary-view" + q + "&Key=" + report), "<[^>]+>", " ");
        Assert.Matches(@"Sales\s+60\.00\s+5\.00", text);
        Assert.Matches(@"Rent\s+25\.00\s+-", text);
        Assert.Matches(@"Cash at the beginning of the period\s+1,005\.00\s+1,000\.00", text);
        Assert.Matches(@"Cash at the end of the period\s+1,040\.00\s+1,005\.00", text);

        var unknown = await admin.GetAsync("/cash-summary-view" + q + "&Key=" + Guid.NewGuid());
        Assert.StartsWith("/cash-summary-list", unknown.Headers.Location?.ToString());
    }

    [Fact]
    public async Task Starting_balances_show_as_at_the_start_date_with_debits_and_credits_that_agree_and_equity_openings_as_credits()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Start shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Start shop").Key;
        var key = Manager.Serialization.StartDate.ToString();
        await admin.PostAsync("/start-date-form" + q + "&Key=" + key, Form(("Key", key), ("Date", "2026-01-01")));
        // The bank account form offers the starting balance as at the start date; its hidden fields post it by name.
        var form = await admin.GetStringAsync("/bank-account-form" + q);
        Assert.Contains("Starting balance as at 1/1/2026", form);
        Assert.Contains("attr: { name: &#39;StartingBalance&#39; }, value: StartingBalance", form);
        await admin.PostAsync("/bank-account-form" + q, Form(("Name", "Main bank"), ("HasStartingBalance", "true"), ("StartingBalance", "1000")));
        await admin.PostAsync("/cash-account-form" + q, Form(("Name", "Till"), ("StartingBalance", "200")));

        var page = await admin.GetStringAsync("/starting-balances" + q);
        var text = Regex.Replace(page, "<[^>]+>", " ");
        Assert.Matches(@"As at 1/1/2026", text);
        Assert.Matches(@"Cash at bank\s+1,000\.00", text);
        Assert.Matches(@"Cash on hand\s+200\.00", text);
        Assert.Matches(@"Retained earnings\s+-?\s+1,200\.00", text);
        var drill = Regex.Match(page, "href=\"(/starting-balance-transactions[^\"]+)\"").Groups[1].Value.Replace("&amp;", "&");
        Assert.Contains("1,000.00", await admin.GetStringAsync(drill));
        var equity = await admin.GetStringAsync("/statement-of-changes-in-equity-opening-balance-transactions" + q + "&Date=2026-02-01&Account=" + Manager.Model.ChartOfAccounts.RetainedEarnings);
        Assert.Matches(@"\s200\.00.*\s1,200\.00\s*$", Regex.Replace(equity, "<[^>]+>", " ").TrimEnd());
    }

    [Fact]
    public async Task The_bank_reconciliation_statement_adds_pending_deposits_and_less_pending_withdrawals_to_the_bank_balance()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Statement shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Statement shop").Key;
        async Task<string> Post(string page, params (string, string)[] fields) => await (await admin.PostAsync(page + q, Form(fields))).Content.ReadAsStringAsync();
        var bank = await Post("/bank-account-form", ("Name", "Main bank"), ("StartingBalance", "1000"));
        var savings = await Post("/bank-account-form", ("Name", "Savings"));
        await Post("/bank-receipt-form", ("Date", "2026-03-10"), ("BankAccount", bank), ("Lines[0].Amount", "100"));
        await Post("/bank-receipt-form", ("Date", "2026-03-20"), ("BankAccount", bank), ("Description", "Late payer"), ("BankClearStatus", "Pending"), ("Lines[0].Amount", "40"));
        await Post("/bank-payment-form", ("Date", "2026-03-25"), ("BankAccount", bank), ("Description", "Slow payee"), ("BankClearDate", "2026-04-02"), ("Lines[0].Amount", "30"));
        await Post("/inter-account-transfer-form", ("Date", "2026-03-15"), ("PaidFrom", bank), ("ReceivedIn", savings), ("Amount", "200"));
        var statement = await Post("/bank-reconciliation-statement-form", ("Date", "2026-03-31"), ("BankAccount", bank));
        var view = "/bank-reconciliation-statement-view" + q + "&Key=" + statement;
        Assert.StartsWith("/bank-reconciliation-closing-balance-form?", (await admin.GetAsync(view)).Headers.Location?.ToString());
        await Post("/bank-reconciliation-closing-balance-form", ("Account", bank), ("Date", "2026-03-31"), ("ClosingBalance", "900"));

        var text = Regex.Replace(await admin.GetStringAsync(view), "<[^>]+>", " ");
        Assert.Matches(@"Closing balance as per bank\s+900\.00", text);
        Assert.Matches(@"Late payer\s+40\.00", text);
        Assert.Matches(@"Slow payee\s+30\.00", text);
        Assert.Matches(@"Adjusted closing balance as per bank statement\s+910\.00", text);
        Assert.Matches(@"Closing balance as per balance sheet\s+910\.00", text);
        // The transfer out cleared: the books' cleared balance is the statement's.
        Assert.Contains(">Reconciled<", await admin.GetStringAsync("/bank-reconciliation-statement-list" + q + "&BankAccount=" + bank));
    }

    [Fact]
    public async Task A_customer_statement_shows_unpaid_invoices_by_age_and_the_transactions_with_a_running_balance()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Statement customer shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Statement customer shop").Key;
        async Task<string> Post(string page, params (string, string)[] fields) => await (await admin.PostAsync(page + q, Form(fields))).Content.ReadAsStringAsync();
        var customer = await Post("/customer-form", ("Name", "Zeta"));
        var bank = await Post("/bank-account-form", ("Name", "Main bank"));
        var first = await Post("/sales-invoice-form", ("IssueDate", "2026-01-10"), ("DueDate", "2026-01-20"), ("Reference", "1"), ("To", customer), ("Lines[0].Amount", "100"));
        await Post("/sales-invoice-form", ("IssueDate", "2026-03-20"), ("Reference", "2"), ("To", customer), ("Lines[0].Amount", "50"));
        await Post("/bank-receipt-form", ("Date", "2026-02-15"), ("Reference", "R1"), ("BankAccount", bank), ("Customer", customer), ("SalesInvoice", first), ("Lines[0].Amount", "40"));

        var unpaid = await admin.PostAsync("/customer-statements-form" + q, Form(("StatementType", "UnpaidInvoices"), ("To", "2026-03-31")));
        var list = await admin.GetStringAsync(unpaid.Headers.Location!.ToString());
        Assert.Matches(@"Zeta</td>.*110\.00", list);
        var text = Regex.Replace(await admin.GetStringAsync("/customer-statement" + q + "&Key=" + customer + "&To=2026-03-31"), "<[^>]+>", " ");
        Assert.Matches(@"Invoice 1\s+100\.00\s+70 days\s+60\.00", text);
        Assert.Matches(@"Current\s+50\.00.*61-90 days overdue\s+60\.00.*Total\s+110\.00", text);
        var moves = await admin.PostAsync("/customer-statements-form" + q, Form(("StatementType", "Transactions"), ("From", "2026-02-01"), ("To", "2026-03-31")));
        Assert.Matches(@"Zeta</td>.*>2<.*110\.00", await admin.GetStringAsync(moves.Headers.Location!.ToString()));
        text = Regex.Replace(await admin.GetStringAsync("/customer-statement" + q + "&Key=" + customer + "&From=2026-02-01&To=2026-03-31"), "<[^>]+>", " ");
        Assert.Matches(@"Opening balance\s+100\.00\s+100\.00 Dr\s+2/15/2026\s+Receipt R1\s+40\.00\s+60\.00 Dr\s+3/20/2026\s+Invoice 2\s+50\.00\s+110\.00 Dr", text);
    }

    [Fact]
    public async Task The_customer_statements_form_starts_its_view_model_on_unpaid_invoices_until_today_and_posts_it_by_name()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Statement form shop")));
        var page = await admin.GetStringAsync("/customer-statements-form?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Statement form shop").Key);
        Assert.Contains("viewModel.StatementType(\"UnpaidInvoices\");", page);
        Assert.Matches(@"viewModel\.To\(""\d{4}-\d\d-\d\d""\);", page);
        Assert.Contains("attr: { name: &#39;To&#39; }, value: To", page);
    }

    [Fact]
    public async Task A_supplier_statement_shows_what_is_owed_on_each_invoice_and_the_postings_in_a_period()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Statement supplier shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Statement supplier shop").Key;
        async Task<string> Post(string page, params (string, string)[] fields) => await (await admin.PostAsync(page + q, Form(fields))).Content.ReadAsStringAsync();
        var supplier = await Post("/supplier-form", ("Name", "Theta"), ("Address", "1 Mill Lane"));
        var bank = await Post("/bank-account-form", ("Name", "Main bank"));
        var first = await Post("/purchase-invoice-form", ("IssueDate", "2026-02-01"), ("DueDate", "2026-02-10"), ("Reference", "P1"), ("From", supplier), ("Lines[0].Amount", "200"));
        await Post("/purchase-invoice-form", ("IssueDate", "2026-03-25"), ("Reference", "P2"), ("From", supplier), ("Lines[0].Amount", "30"));
        await Post("/bank-payment-form", ("Date", "2026-02-20"), ("Reference", "C1"), ("BankAccount", bank), ("Supplier", supplier), ("PurchaseInvoice", first), ("Lines[0].Amount", "120"));

        Assert.Matches(@"Theta</td>.*>2<.*110\.00", await admin.GetStringAsync("/supplier-statements-unpaid-invoices" + q + "&To=2026-03-31"));
        var moves = await admin.PostAsync("/supplier-statements-form" + q, Form(("StatementType", "Transactions"), ("From", "2026-02-15"), ("To", "2026-03-31")));
        Assert.Matches(@"/supplier-statements-transactions\?From=2026-02-15&To=2026-03-31&.*Theta</td>.*>2<.*110\.00", moves.Headers.Location + await admin.GetStringAsync(moves.Headers.Location!.ToString()));
        Assert.Matches(@"viewModel\.StatementType\(""UnpaidInvoices""\);[\s\S]*<!-- ko if: StatementType\(\) == 'Transactions' --><label>From", await admin.GetStringAsync("/supplier-statements-form" + q));
        var text = Regex.Replace(await admin.GetStringAsync("/supplier-statement" + q + "&Supplier=" + supplier + "&To=2026-03-31"), "<[^>]+>", " ");
        Assert.Matches(@"1 Mill Lane.*Invoice P1\s+200\.00\s+49 days\s+80\.00.*31-60 days overdue\s+80\.00.*Total\s+110\.00", text);
        text = Regex.Replace(await admin.GetStringAsync("/supplier-statement" + q + "&Supplier=" + supplier + "&From=2026-02-15&To=2026-03-31"), "<[^>]+>", " ");
        Assert.Matches(@"Opening balance\s+200\.00\s+200\.00 Cr\s+2/20/2026\s+120\.00\s+80\.00 Cr\s+3/25/2026\s+Invoice P2\s+30\.00\s+110\.00 Cr", text);
    }

    [Fact]
    public async Task The_customer_and_supplier_statements_forms_posted_with_the_end_date_cleared_are_shown_again()
    {
        var shop = await server.Business("Cleared date shop");
        foreach (var form in new[] { "/customer-statements-form", "/supplier-statements-form" })
            foreach (var fields in new[] { new[] { ("StatementType", "UnpaidInvoices"), ("To", "") }, new[] { ("StatementType", "Transactions"), ("From", "2026-01-01"), ("To", "") } })
            {
                var response = await shop.Admin.PostAsync(shop.Url(form), Form(fields));
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("value: To", await response.Content.ReadAsStringAsync());
            }
    }

    [Fact]
    public async Task In_Arabic_a_credit_amount_is_labelled_credit_and_a_debit_amount_debit()
    {
        var shop = await server.Business("Arabic credit shop");
        await shop.Post("/bank-receipt-form", ("Date", "2026-02-01"), ("BankAccount", shop.Bank), ("Lines[0].Amount", "30"), ("Lines[0].Account", shop.Sales.ToString()));
        await shop.Post("/bank-payment-form", ("Date", "2026-02-02"), ("BankAccount", shop.Bank), ("Lines[0].Amount", "20"), ("Lines[0].Account", shop.Rent.ToString()));
        var report = await shop.Post("/tracking-exception-report-form", ("From", "2026-01-01"), ("To", "2026-03-31"));
        await shop.Admin.PostAsync("/language-form", Form(("Key", Manager.Serialization.Language.ToString()), ("Value", "ar")));
        try
        {
            var text = Regex.Replace(await shop.Page("/tracking-exception-report-view?Key=" + report), "<[^>]+>", " ");
            Assert.Matches("Sales\\s+دائن 30\\.00.*Rent\\s+مدين 20\\.00", text);
        }
        finally
        {
            await shop.Admin.PostAsync("/language-form", Form(("Key", Manager.Serialization.Language.ToString()), ("Value", "en-US")));
        }
    }

    [Fact]
    public async Task The_tracking_exception_report_shows_the_profit_and_loss_postings_of_the_period_without_a_tracking_code()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Tracking shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Tracking shop").Key;
        var q = "?FileID=" + file;
        async Task<string> Post(string page, params (string, string)[] fields) => await (await admin.PostAsync(page + q, Form(fields))).Content.ReadAsStringAsync();
        var (sales, rent) = (Guid.NewGuid(), Guid.NewGuid());
        new ObjectStore().PutMany(file, new Manager.Model.Object[] { new Manager.Model.ProfitAndLossStatementAccount { Key = sales, Name = "Sales" }, new Manager.Model.ProfitAndLossStatementAccount { Key = rent, Name = "Rent" } });
        var shop = await Post("/tracking-code-form", ("Name", "Shop A"));
        var bank = await Post("/bank-account-form", ("Name", "Main bank"));
        await Post("/bank-receipt-form", ("Date", "2026-02-01"), ("BankAccount", bank), ("Lines[0].Amount", "100"), ("Lines[0].Account", sales.ToString()), ("Lines[0].TrackingCode", shop));
        await Post("/bank-receipt-form", ("Date", "2026-02-02"), ("BankAccount", bank), ("Lines[0].Amount", "30"), ("Lines[0].Account", sales.ToString()));
        await Post("/bank-payment-form", ("Date", "2026-03-03"), ("BankAccount", bank), ("Lines[0].Amount", "20"), ("Lines[0].Account", rent.ToString()));
        await Post("/bank-payment-form", ("Date", "2026-04-03"), ("BankAccount", bank), ("Lines[0].Amount", "5"), ("Lines[0].Account", rent.ToString()));
        var report = await Post("/tracking-exception-report-form", ("From", "2026-01-01"), ("To", "2026-03-31"));
        Assert.Contains("/tracking-exception-report-view?", await admin.GetStringAsync("/tracking-exception-report-list" + q));

        var page = await admin.GetStringAsync("/tracking-exception-report-view" + q + "&Key=" + report);
        var text = Regex.Replace(page, "<[^>]+>", " ");
        Assert.Matches(@"Sales\s+30\.00 Cr.*Rent\s+20\.00 Dr\s+(&nbsp;\s+)?10\.00 Cr", text);
        var drill = Regex.Match(page, "href=\"(/tracking-exception-report-transactions[^\"]+)\"").Groups[1].Value.Replace("&amp;", "&");
        Assert.Matches(@"2/2/2026\s+-30\.00\s+-30\.00\s*$", Regex.Replace(await admin.GetStringAsync(drill), "<[^>]+>", " ").TrimEnd());
    }

    [Fact]
    public async Task The_payslip_deductions_and_contributions_summaries_sum_each_employees_lines_by_item_in_the_period()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Deductions shop")));
        var file = new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Deductions shop").Key;
        var q = "?FileID=" + file;
        var (ann, bob, tax, pension, match) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        Manager.Model.Payslip Slip(Guid employee, string date, decimal matched, params (Guid, decimal)[] lines) => new() { Key = Guid.NewGuid(), Employee = employee, Date = DateTime.Parse(date),
            Deductions = lines.Select(x => new Manager.Model.Payslip.Deduction { Item = x.Item1, Amount = x.Item2 }).ToArray(), Contributions = [new() { Item = match, Amount = matched }] };
        new ObjectStore().PutMany(file, new Manager.Model.Object[] { new Manager.Model.Employee { Key = ann, Name = "Ann" }, new Manager.Model.Employee { Key = bob, Name = "Bob" },
            new Manager.Model.PayslipDeductionItem { Key = tax, Name = "Tax" }, new Manager.Model.PayslipDeductionItem { Key = pension, Name = "Pension" }, new Manager.Model.PayslipContributionItem { Key = match, Name = "Match" },
            Slip(ann, "2026-03-05", 40, (tax, 100), (pension, 20)), Slip(ann, "2026-03-20", 5, (tax, 50)), Slip(bob, "2026-03-10", 10, (pension, 15)), Slip(bob, "2026-04-01", 999, (tax, 999)) });
        async Task<string> Report(string kind)
        {
            var report = await (await admin.PostAsync($"/payslip-{kind}-summary-form" + q, Form(("From", "2026-03-01"), ("To", "2026-03-31")))).Content.ReadAsStringAsync();
            Assert.Contains($"/payslip-{kind}-summary-view?", await admin.GetStringAsync($"/payslip-{kind}-summary-list" + q));
            return Regex.Replace(await admin.GetStringAsync($"/payslip-{kind}-summary-view" + q + "&Key=" + report), "<[^>]+>", " ");
        }
        var (deductions, contributions) = (await Report("deductions"), await Report("contributions"));

        Assert.Matches(@"Ann\s+20\.00\s+150\.00\s+170\.00", deductions);
        Assert.Matches(@"Bob\s+15\.00\s+-\s+15\.00", deductions);
        Assert.Matches(@"Ann\s+45\.00\s+45\.00.*Bob\s+10\.00\s+10\.00", contributions);
    }
    [Fact]
    public async Task The_statement_of_changes_in_capital_accounts_shows_each_members_opening_movements_by_sub_account_and_closing()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Partners shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Partners shop").Key;
        var member = await (await admin.PostAsync("/member-form" + q, Form(("Name", "Partner A")))).Content.ReadAsStringAsync();
        var drawings = await (await admin.PostAsync("/member-sub-account-form" + q, Form(("Name", "Drawings")))).Content.ReadAsStringAsync();
        await admin.PostAsync("/capital-account-opening-balance-form" + q + "&Key=" + member, Form(("Key", member), ("Name", "Partner A"), ("OpeningBalance", "500"), ("OpeningBalanceType", "Credit")));
        async Task Journal(string date, string debit, string credit, string amount) => await admin.PostAsync("/journal-entry-form" + q, Form(("Date", date), ("Narration", "Capital"),
            ("Lines[0].Account", debit), ("Lines[0].Member", member), ("Lines[0].MemberAccount", drawings), ("Lines[0].Debit", amount),
            ("Lines[1].Account", credit), ("Lines[1].Member", member), ("Lines[1].MemberAccount", drawings), ("Lines[1].Credit", amount)));
        var (capital, suspense) = (Manager.Model.ChartOfAccounts.CapitalAccounts.ToString(), Manager.Model.ChartOfAccounts.Suspense.ToString());
        await Journal("2026-02-01", suspense, capital, "80");
        await Journal("2026-03-10", capital, suspense, "120");
        var report = await (await admin.PostAsync("/statement-of-changes-in-capital-accounts-form" + q, Form(("From", "2026-03-01"), ("To", "2026-03-31"), ("Title", "Q1")))).Content.ReadAsStringAsync();
        Assert.Contains("/statement-of-changes-in-capital-accounts-view?", await admin.GetStringAsync("/statement-of-changes-in-capital-accounts-list" + q));

        var page = await admin.GetStringAsync("/statement-of-changes-in-capital-accounts-view" + q + "&Key=" + report);
        Assert.Matches(@"Partner A\s+580\.00\s+\(120\.00\)\s+460\.00", Regex.Replace(page, "<[^>]+>", " "));
        var drill = Regex.Match(page, "href=\"(/statement-of-changes-in-capital-account-transactions[^\"]+)\"").Groups[1].Value.Replace("&amp;", "&");
        Assert.Matches(@"3/10/2026\s+Capital\s+120\.00\s+120\.00\s*$", Regex.Replace(await admin.GetStringAsync(drill), "<[^>]+>", " ").TrimEnd());
    }

    [Fact]
    public async Task An_expense_claim_charged_to_a_member_in_the_period_shows_in_its_sub_account_column_and_leaves_the_opening_balance()
    {
        var shop = await server.Business("Claiming partners shop");
        var member = await shop.Post("/member-form", ("Name", "Partner B"));
        var drawings = await shop.Post("/member-sub-account-form", ("Name", "Drawings"));
        await shop.Post("/capital-account-opening-balance-form?Key=" + member, ("Key", member), ("Name", "Partner B"), ("OpeningBalance", "500"), ("OpeningBalanceType", "Credit"));
        var payer = await shop.Post("/expense-claims-payer-form", ("Name", "Jane"));
        await shop.Post("/expense-claim-form", ("Date", "2026-03-15"), ("Payer", payer), ("Lines[0].Account", member), ("Lines[0].MemberAccount", drawings), ("Lines[0].Amount", "30"));
        var report = await shop.Post("/statement-of-changes-in-capital-accounts-form", ("From", "2026-03-01"), ("To", "2026-03-31"), ("Title", "Q1"));
        Assert.Contains("Partner B 500.00 (30.00) 470.00", await shop.Text("/statement-of-changes-in-capital-accounts-view?Key=" + report));
    }

    [Fact]
    public async Task The_inventory_quantity_movement_nets_each_items_purchases_production_and_sales_in_the_period()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Stock shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Stock shop").Key;
        async Task<string> Post(string page, params (string, string)[] fields) => await (await admin.PostAsync(page + q, Form(fields))).Content.ReadAsStringAsync();
        var (widget, bolt) = (await Post("/inventory-item-form", ("Name", "Widget")), await Post("/inventory-item-form", ("Name", "Bolt")));
        var (supplier, customer) = (await Post("/supplier-form", ("Name", "Bolt Co")), await Post("/customer-form", ("Name", "Buyer")));
        foreach (var (date, qty) in new[] { ("2026-02-20", "10"), ("2026-03-02", "30") })
            await Post("/purchase-invoice-form", ("IssueDate", date), ("From", supplier), ("Lines[0].Item", bolt), ("Lines[0].Qty", qty), ("Lines[0].Amount", "1"));
        await Post("/manufacturing-order-form", ("Date", "2026-03-10"), ("Description", "Batch"), ("OutputInventoryItem", widget), ("Qty", "2"), ("InputItems[0].Qty", "8"), ("InputItems[0].InventoryItem", bolt));
        await Post("/sales-invoice-form", ("IssueDate", "2026-03-20"), ("To", customer), ("Lines[0].Item", widget), ("Lines[0].Qty", "1"), ("Lines[0].Amount", "50"));
        var report = await Post("/inventory-quantity-movement-form", ("From", "2026-03-01"), ("To", "2026-03-31"));
        Assert.Contains("/inventory-quantity-movement-view?", await admin.GetStringAsync("/inventory-quantity-movement-list" + q));

        var text = Regex.Replace(await admin.GetStringAsync("/inventory-quantity-movement-view" + q + "&Key=" + report), "<[^>]+>", " ");
        Assert.Matches(@"Bolt\s+10\.00\s+30\.00\s+-8\.00\s+-\s+-\s+32\.00", text);
        Assert.Matches(@"Widget\s+-\s+-\s+2\.00\s+-1\.00\s+-\s+1\.00", text);
    }

    [Fact]
    public async Task The_inventory_price_list_saved_shows_each_items_purchase_and_sale_price()
    {
        var admin = await server.Administrator();
        await admin.PostAsync("/create-new-business", Form(("Name", "Price shop")));
        var q = "?FileID=" + new ObjectStore().Get(Guid.Empty).OfType<Manager.Model.Business>().Single(x => x.Name == "Price shop").Key;
        await admin.PostAsync("/inventory-item-form" + q, Form(("Name", "Widget"), ("PurchasePrice", "4.5"), ("SalePrice", "12")));
        await admin.PostAsync("/inventory-item-form" + q, Form(("Name", "Bolt"), ("SalePrice", "0.25")));
        var report = await (await admin.PostAsync("/inventory-price-list-form" + q, Form(("Name", "Spring prices")))).Content.ReadAsStringAsync();
        Assert.Contains("Spring prices", await admin.GetStringAsync("/inventory-price-list" + q));

        var text = Regex.Replace(await admin.GetStringAsync("/inventory-price-list-view" + q + "&Key=" + report), "<[^>]+>", " ");
        Assert.Matches(@"Purchase Cost\s+Sale Price\s+(&nbsp;)?\s+Bolt\s+0\.25\s+Widget\s+4\.50\s+12\.00", text);
    }
}
