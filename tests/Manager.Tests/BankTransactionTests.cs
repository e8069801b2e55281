using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>The first commit's bank transaction pages: the list and its forms, the uncategorized transactions and the
/// bank rules, the conversions between cash and bank accounts, an invoice's receipt and payment.</summary>
[Collection("server")]
public sealed class BankTransactionTests(ServerFixture server)
{
    [Fact]
    public async Task A_receipt_and_a_payment_entered_through_the_bank_forms_show_on_the_list_the_bank_account_and_the_summary()
    {
        var shop = await server.Business("Bank forms shop");
        var list = await shop.Admin.GetStringAsync("/bank-transactions?" + shop.Q);
        // The list's buttons lead to the forms; each posts its fields as its hidden inputs name them.
        foreach (var (button, fields) in new[]
        {
            ("Receive money", new[] { ("Date", "2026-03-05"), ("Reference", "R1"), ("BankAccount", shop.Bank), ("Payer", "Walk-in"), ("Lines", "1"), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "100.00"), ("BankClearStatus", "Cleared"), ("Key", "") }),
            ("Spend money", new[] { ("Date", "2026-03-06"), ("Reference", "P1"), ("BankAccount", shop.Bank), ("Payee", "Landlord"), ("Lines", "1"), ("Lines[0].Account", shop.Rent.ToString()), ("Lines[0].Amount", "30.00"), ("BankClearStatus", "Pending"), ("Key", "") }),
        })
        {
            var url = WebUtility.HtmlDecode(Regex.Match(list, "href=\"([^\"]+)\">" + button + "<").Groups[1].Value);
            var form = await shop.Admin.GetStringAsync(url);
            Assert.Matches("(?s)>Account<.*>Amount<.*foreach: Lines.*name: &#39;Lines\\[", form);
            var action = WebUtility.HtmlDecode(Regex.Match(form, "id=\"objectForm\" action=\"([^\"]+)\"").Groups[1].Value);
            var key = await (await shop.Admin.PostAsync(action, Form(fields))).Content.ReadAsStringAsync();
            Assert.True(Guid.TryParse(key, out _));
        }

        var transactions = await shop.Text("/bank-transactions");
        Assert.Matches("3/6/2026 P1 Landlord Main bank -30.00 Pending .*3/5/2026 R1 Walk-in Main bank 100.00 Cleared", transactions);
        Assert.Contains("Main bank 1,100.00 -30.00 1,070.00", await shop.Text("/bank-accounts"));
        var summary = await shop.Text("/summary");
        Assert.Contains("Cash at bank 1,070.00", summary);
        Assert.Contains("Sales 100.00", summary);
        Assert.Contains("Rent 30.00", summary);
    }

    [Fact]
    public async Task An_imported_statement_stands_in_suspense_until_a_bank_rule_or_a_recode_gives_its_lines_accounts()
    {
        var shop = await server.Business("Statement shop");
        var member = await shop.Post("/member-form", ("Name", "Owner"));
        // The header and a line without an amount are left out.
        await shop.Post("/import-bank-statement-form", ("BankAccount", shop.Bank), ("Content", "Date,Description,Amount\n2026-04-01,Coffee shop card,-12.50\n2026-04-02,Interest credit,3.20\n2026-04-03,Owner drawings,-50\n2026-04-04,Torn line,\n"));
        Assert.Contains("Suspense 59.30", await shop.Text("/summary"));
        Assert.Matches(@"uncategorized-bank-transactions\?BankAccount=" + shop.Bank + "[^>]*>3<", await shop.Admin.GetStringAsync("/bank-accounts?" + shop.Q));

        // A rule codes what its text matches on its bank account: an account, or a member's capital account.
        await shop.Post("/bank-rule-form", ("BankAccount", shop.Bank), ("Description", "coffee"), ("GeneralLedgerAccount", shop.Rent.ToString()));
        await shop.Post("/bank-rule-form", ("Description", "drawings"), ("GeneralLedgerAccount", Manager.Model.ChartOfAccounts.CapitalAccounts.ToString()), ("CapitalAccount", member));
        var page = await shop.Admin.GetStringAsync("/uncategorized-bank-transactions?BankAccount=" + shop.Bank + "&" + shop.Q);
        Assert.Contains("Description=Interest%20credit", page);
        var items = Regex.Matches(page, "name=\"(Items\\[\\d\\]\\.\\w+)\" value=\"([^\"]+)\"").Select(x => (x.Groups[1].Value, x.Groups[2].Value)).ToArray();
        Assert.Equal(6, items.Length);
        await shop.Post("/uncategorized-bank-transactions?BankAccount=" + shop.Bank, [.. items, ("Items", "2")]);

        var summary = await shop.Text("/summary");
        Assert.Contains("Suspense -3.20", summary);
        Assert.Contains("Rent 12.50", summary);
        Assert.Matches("Capital accounts -?50.00", summary);

        // Find and recode: the lines holding the term, coded to the account chosen.
        var found = await shop.Admin.GetStringAsync("/find-and-recode-bank-transactions?Term=interest&" + shop.Q);
        var line = Assert.Single(Regex.Matches(found, "name=\"Lines\" value=\"([^\"]+)\"")).Groups[1].Value;
        await shop.Post("/find-and-recode-bank-transactions?Term=interest", ("Lines", line), ("Account", shop.Sales.ToString()));
        summary = await shop.Text("/summary");
        Assert.DoesNotContain("Suspense", summary);
        Assert.Contains("Sales 3.20", summary);
        Assert.Contains("Main bank 940.70", summary);
    }

    [Fact]
    public async Task Uncategorized_receipts_and_payments_are_those_of_the_account_with_no_line_coded_and_a_bulk_update_codes_them()
    {
        var shop = await server.Business("Older names shop");
        var customer = await shop.Post("/customer-form", ("Name", "Kappa"));
        var other = await shop.Post("/bank-account-form", ("Name", "Other bank"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-05-01"), ("BankAccount", shop.Bank), ("Payer", "Unknown"), ("Lines[0].Amount", "40"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-05-02"), ("BankAccount", shop.Bank), ("Payer", "Kappa"), ("Lines[0].Account", customer), ("Lines[0].Amount", "15"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-05-03"), ("BankAccount", other), ("Payer", "Elsewhere"), ("Lines[0].Amount", "5"));
        await shop.Post("/bank-payment-form", ("Date", "2026-05-04"), ("BankAccount", shop.Bank), ("Payee", "Landlord"), ("Lines[0].Amount", "25"));

        var receipts = await shop.Admin.GetStringAsync("/uncategorized-receipts?DebitAccountID=" + shop.Bank + "&" + shop.Q);
        var key = Assert.Single(Regex.Matches(receipts, "name=\"Keys\" value=\"([^\"]+)\"")).Groups[1].Value;
        Assert.Contains("Unknown", receipts);
        Assert.DoesNotContain("Elsewhere", receipts);
        await shop.Post("/uncategorized-receipts?DebitAccountID=" + shop.Bank, ("Keys", key), ("CreditAccountID", shop.Sales.ToString()), ("Payer", "Market"));
        var payments = await shop.Admin.GetStringAsync("/uncategorized-payments?CreditAccountID=" + shop.Bank + "&" + shop.Q);
        key = Assert.Single(Regex.Matches(payments, "name=\"Keys\" value=\"([^\"]+)\"")).Groups[1].Value;
        await shop.Post("/uncategorized-payments?CreditAccountID=" + shop.Bank, ("Keys", key), ("DebitAccountID", shop.Rent.ToString()));

        Assert.Contains(">Empty<", await shop.Admin.GetStringAsync("/uncategorized-receipts?DebitAccountID=" + shop.Bank + "&" + shop.Q));
        Assert.Contains("Market", await shop.Text("/bank-transactions"));
        var summary = await shop.Text("/summary");
        Assert.Contains("Sales 40.00", summary);
        Assert.Contains("Rent 25.00", summary);
        Assert.Contains("Suspense -5.00", summary);
    }

    [Fact]
    public async Task An_invoice_s_receipt_and_payment_go_through_the_bank_forms_with_the_invoice_s_contact_and_settle_it()
    {
        var shop = await server.Business("Invoice payments shop");
        var customer = await shop.Post("/customer-form", ("Name", "Beta Co"));
        var supplier = await shop.Post("/supplier-form", ("Name", "Zeta Supplies"));
        var sale = await shop.Post("/sales-invoice-form", ("IssueDate", "2026-03-01"), ("Reference", "S-1"), ("To", customer), ("Lines[0].Amount", "150"), ("Lines[0].Account", shop.Sales.ToString()));
        var purchase = await shop.Post("/purchase-invoice-form", ("IssueDate", "2026-03-02"), ("Reference", "P-1"), ("From", supplier), ("Lines[0].Amount", "200"), ("Lines[0].Account", shop.Rent.ToString()));

        foreach (var (page, account, invoice, amount) in new[] { ("/sales-invoice-receipt?SalesInvoice=" + sale + "&Amount=150&Customer=Beta", "DebitAccount", sale, "60"), ("/purchase-invoice-payment?PurchaseInvoice=" + purchase + "&Amount=200&Supplier=Zeta", "CreditAccount", purchase, "120") })
        {
            Assert.Contains("value=\"" + shop.Bank + "\">Main bank", await shop.Admin.GetStringAsync(page + "&" + shop.Q));
            // No account chosen: the page again.
            Assert.Equal(HttpStatusCode.OK, (await shop.Admin.PostAsync(page + "&" + shop.Q, Form((account, "")))).StatusCode);
            var next = (await shop.Admin.PostAsync(page + "&" + shop.Q, Form((account, shop.Bank)))).Headers.Location!.ToString();
            var form = await shop.Admin.GetStringAsync(next);
            var contact = invoice == sale ? customer : supplier;
            Assert.Contains("viewModel.BankAccount({ id: \"" + shop.Bank + "\"", form);
            Assert.Contains("viewModel.Lines()[0].Account({ id: \"" + contact + "\"", form);
            Assert.Contains("viewModel.Lines()[0].Invoice({ id: \"" + invoice + "\"", form);
            var action = WebUtility.HtmlDecode(Regex.Match(form, "id=\"objectForm\" action=\"([^\"]+)\"").Groups[1].Value);
            await shop.Admin.PostAsync(action, Form(("Date", "2026-03-10"), ("BankAccount", shop.Bank), ("Lines", "1"), ("Lines[0].Account", contact), ("Lines[0].Invoice", invoice), ("Lines[0].Amount", amount), ("BankClearStatus", "Cleared")));
        }

        Assert.Matches("S-1 Beta Co 150.00 90.00", await shop.Text("/sales-invoices"));
        Assert.Matches("P-1 Zeta Supplies 200.00 80.00", await shop.Text("/purchase-invoices"));
        var summary = await shop.Text("/summary");
        Assert.Contains("Cash at bank 940.00", summary);
        Assert.Contains("Accounts receivable 90.00", summary);
        Assert.Contains("Accounts payable 80.00", summary);
    }

    [Fact]
    public async Task Converting_between_cash_and_bank_accounts_keeps_each_account_s_transactions_and_balance()
    {
        var shop = await server.Business("Converting shop");
        var till = await shop.Post("/cash-account-form", ("Name", "Till"), ("StartingBalance", "50"));
        await shop.Post("/cash-receipt-form", ("Date", "2026-03-20"), ("CashAccount", till), ("Payer", "Walk-in"), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "25"));
        // The cash account's new receipt is the cash receipt form's, into the cash account.
        var list = await shop.Admin.GetStringAsync("/cash-account-transactions?CashAccount=" + till + "&" + shop.Q);
        Assert.Contains("href=\"/cash-receipt-form?CashAccount=" + till, list);
        await shop.Post("/cash-receipt-form?CashAccount=" + till, ("Date", "2026-03-21"), ("CashAccount", till), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "10"));
        Assert.Matches("Receipt Sales 10.00 85.00 .*Receipt Sales 25.00 75.00 .*50.00 50.00", await shop.Text("/cash-account-transactions?CashAccount=" + till));

        // The newer conversion keeps the account's key; its transactions, cash or bank, follow it into the bank accounts.
        var bytes = "FileID=" + HttpFramework.Serialization.BytesToUrlString(System.Text.Encoding.UTF8.GetBytes(shop.File.ToString("N")));
        var converted = await shop.Admin.PostAsync("/convert-cash-bank-account?" + bytes, Form(("Account", till)));
        Assert.StartsWith("/bank-and-cash-accounts?", converted.Headers.Location!.ToString());
        Assert.Contains("Bank Accounts Main bank 1,000.00 Till 85.00 Cash Accounts", Regex.Replace(Regex.Replace(await shop.Admin.GetStringAsync(converted.Headers.Location!.ToString()), "<[^>]+>", " "), @"\s+", " "));
        var summary = await shop.Text("/summary");
        Assert.Contains("Cash at bank 1,085.00", summary);
        Assert.DoesNotContain("Suspense", summary);
        Assert.Contains("Till 85.00 Never", await shop.Text("/bank-accounts"));

        // Back into a cash account, then the older conversion: the cash receipts become pending bank receipts.
        await shop.Admin.PostAsync("/convert-cash-bank-account?" + bytes, Form(("Account", till)));
        Assert.Contains("Cash on hand 85.00", await shop.Text("/summary"));
        await shop.Admin.PostAsync("/convert-into-bank-account?" + shop.Q, Form(("CashAccount", till)));
        Assert.Contains("Till 50.00 35.00 85.00", await shop.Text("/bank-accounts"));
        Assert.Contains("Cash at bank 1,085.00", await shop.Text("/summary"));
    }

    [Fact]
    public async Task A_cash_account_lists_its_transfers_by_the_other_account_and_a_billable_expense_paid_in_cash_is_invoiced()
    {
        var shop = await server.Business("Two tills shop");
        var (a, b) = (await shop.Post("/cash-account-form", ("Name", "Till A"), ("StartingBalance", "400")), await shop.Post("/cash-account-form", ("Name", "Till B")));
        await shop.Post("/inter-account-transfer-form", ("Date", "2026-04-01"), ("PaidFrom", a), ("ReceivedIn", b), ("Amount", "30"), ("Description", "Float"));
        await shop.Post("/inter-account-transfer-form", ("Date", "2026-04-02"), ("PaidFrom", a), ("ReceivedIn", shop.Bank), ("Amount", "100"), ("Description", "Banking"));
        Assert.Contains("Inter Account Transfer Main bank Banking -100.00 270.00 Edit 4/1/2026 Inter Account Transfer Till B Float -30.00 370.00", await shop.Text("/cash-account-transactions?CashAccount=" + a));
        Assert.Contains("Inter Account Transfer Till A Float 30.00 30.00", await shop.Text("/cash-account-transactions?CashAccount=" + b));

        // A courier paid from the till for a customer, on disbursements recoverable, is invoiced to it.
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        await shop.Post("/cash-payment-form", ("Date", "2026-04-05"), ("CashAccount", a), ("Lines[0].Account", Manager.Model.ChartOfAccounts.DisbursementsRecoverable.ToString()),
            ("Lines[0].Customer", customer), ("Lines[0].Description", "Courier"), ("Lines[0].Amount", "25"));
        Assert.Contains("Acme Courier 25.00 Uninvoiced", await shop.Text("/disbursements"));
        // Its amount links to the payment form, which opens the cash payment in the cash payment form.
        var edit = System.Net.WebUtility.HtmlDecode(Regex.Match(await shop.Page("/disbursements"), "href=\"(/payment-form[^\"]*)\"").Groups[1].Value);
        Assert.StartsWith("/cash-payment-form", (await shop.Admin.GetAsync(edit)).Headers.Location?.OriginalString);
        var item = Regex.Match(await shop.Page("/new-sales-invoice-form?Customer=" + customer), "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value;
        await shop.Post("/new-sales-invoice-form?Customer=" + customer, ("Items", item));
        Assert.Contains("Acme Courier 25.00 Invoiced", await shop.Text("/disbursements"));
        Assert.Contains("Accounts receivable 25.00", await shop.Text("/summary"));
    }

    [Fact]
    public async Task The_batch_delete_search_names_the_term_it_hid_rows_for_as_typed()
    {
        var shop = await server.Business("Batch search shop");
        await shop.Post("/bank-receipt-form", ("Date", "2026-03-05"), ("BankAccount", shop.Bank), ("Description", "Fish & chips supper"), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "12"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-03-06"), ("BankAccount", shop.Bank), ("Description", "Rent"), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "30"));
        var page = await shop.Page("/bank-transactions-batch-delete?BankAccount=" + shop.Bank + "&Term=" + Uri.EscapeDataString("Fish & chips"));
        Assert.Contains("<b>1</b> rows hidden because they don&#39;t contain <b>Fish &amp; chips</b>", page);
    }
}
