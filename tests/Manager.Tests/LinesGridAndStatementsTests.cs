using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>A receipt against an invoice entered through the bank receipt form's lines grid, a fixed asset bought through the
/// cash payment form's, a journal entry to a built-in account, and the balance sheet and the profit and loss statement, saved
/// with their dates, that show them; an expense claim repaid through the cash payment form's.</summary>
[Collection("server")]
public sealed class LinesGridAndStatementsTests(ServerFixture server)
{
    [Fact]
    public async Task Time_billed_and_partly_received_against_its_invoice_shows_in_the_balance_sheet_and_the_profit_and_loss_statement()
    {
        var shop = await server.Business("Statements shop");
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        await shop.Post("/billable-time-entry-form", ("Date", "2026-12-03"), ("Customer", customer), ("Description", "Consulting"), ("Hours", "4"), ("HourlyRate", "70"));
        var item = Regex.Match(await shop.Page("/new-sales-invoice-form?Customer=" + customer), "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value;
        var created = await shop.Admin.PostAsync(shop.Url("/new-sales-invoice-form?Customer=" + customer), Form(("Items", item)));
        var invoice = new ObjectStore().Get(shop.File).OfType<Manager.Model.SalesInvoice>().Single().Key.ToString();

        // The receipt form's lines offer the customer, and the invoice column the customer's invoices.
        var form = await shop.Page("/bank-receipt-form");
        Assert.Contains("<option value=\"" + customer + "\">Accounts receivable — Acme", form);
        var invoices = WebUtility.HtmlDecode(Regex.Match(form, "data-autocomplete=\"(/sales-invoice-autocomplete[^\"]*)\"").Groups[1].Value);
        Assert.Contains(invoice, await shop.Admin.GetStringAsync(invoices + "&FilterBy=" + customer));
        await shop.Post("/bank-receipt-form", ("Date", "2026-12-10"), ("BankAccount", shop.Bank), ("Lines[0].Account", customer), ("Lines[0].Invoice", invoice), ("Lines[0].Amount", "200"));

        // A van bought from the till: the cash payment form's lines offer the fixed asset, and its posting names it.
        var till = await shop.Post("/cash-account-form", ("Name", "Till"), ("StartingBalance", "500"));
        var van = await shop.Post("/fixed-asset-form", ("Name", "Van"));
        Assert.Contains("<option value=\"" + van + "\">Fixed Assets — Van", await shop.Page("/cash-payment-form"));
        await shop.Post("/cash-payment-form", ("Date", "2026-12-12"), ("CashAccount", till), ("Payee", "Dealer"), ("Lines[0].Account", van), ("Lines[0].Amount", "300"),
            ("Lines[1].Account", shop.Rent.ToString()), ("Lines[1].Amount", "50"));
        Assert.Contains("Name Balance Van 300.00", Shop.Strip(await shop.Page("/summary-transactions2?To=2026-12-31&Account=" + Manager.Model.ChartOfAccounts.FixedAssets)));

        // A journal entry to Accounts receivable, picked among the ledger's accounts, with its customer.
        var receivable = Manager.Model.ChartOfAccounts.AccountsReceivable.ToString();
        Assert.Contains("<option value=\"" + receivable + "\">Accounts receivable", await shop.Page("/journal-entry-form"));
        await shop.Post("/journal-entry-form", ("Date", "2026-12-14"), ("Narration", "Setup fee"), ("Lines[0].Account", receivable), ("Lines[0].AccountsReceivableCustomer", customer), ("Lines[0].Debit", "20"),
            ("Lines[1].Account", shop.Sales.ToString()), ("Lines[1].Credit", "20"));

        Assert.Contains("Total 280.00", Shop.Strip(await shop.Admin.GetStringAsync(created.Headers.Location)));
        // Each statement saved with its dates, and viewed from its list. 1,000 in the bank and 500 in the till to start, 200
        // received; 4 hours at 70 billed (280), 80 still due, and a fee of 20; 300 of the till spent on the van and 50 on rent.
        await shop.Post("/balance-sheet-form", ("Date", "2026-12-31"));
        await shop.Post("/profit-and-loss-statement-form", ("From", "2026-01-01"), ("To", "2026-12-31"));
        Assert.Contains("As at 12/31/2026 12/31/2026 Assets Cash at bank 1,200.00 Cash on hand 150.00 Accounts receivable 100.00 Fixed assets, at cost 300.00 Total assets 1,750.00 Net assets 1,750.00 Equity Retained earnings 1,500.00 Retained earnings (current) 250.00 Total equity 1,750.00",
            Shop.Strip(await shop.Page(Shop.Links(await shop.Page("/balance-sheet-list"), "/balance-sheet-view").Single())));
        var statement = await shop.Page(Shop.Links(await shop.Page("/profit-and-loss-statement-list"), "/profit-and-loss-statement-view").Single());
        Assert.Contains("For the period from 1/1/2026 to 12/31/2026 12/31/2026 Income Work in progress income 280.00 Sales 20.00 Less: Expenses Rent 50.00 Net profit (loss) 250.00", Shop.Strip(statement));
        // An expense's figure leads to its postings shown as the summary shows them (a cost positive).
        Assert.DoesNotContain("-50.00", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(statement, "/summary-transactions2").Single(x => x.Contains(shop.Rent.ToString())))));
    }

    [Fact]
    public async Task Time_billed_on_a_new_sales_invoice_posted_twice_is_billed_once()
    {
        var shop = await server.Business("Twice billed shop");
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        var entry = await shop.Post("/billable-time-entry-form", ("Date", "2026-12-03"), ("Customer", customer), ("Description", "Consulting"), ("Hours", "4"), ("HourlyRate", "70"));
        var item = Regex.Match(await shop.Page("/new-sales-invoice-form?Customer=" + customer), "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value;
        var first = await shop.Admin.PostAsync(shop.Url("/new-sales-invoice-form?Customer=" + customer), Form(("Items", item)));
        var second = await shop.Admin.PostAsync(shop.Url("/new-sales-invoice-form?Customer=" + customer), Form(("Items", item)));
        Assert.Contains("Total 280.00", Shop.Strip(await shop.Admin.GetStringAsync(first.Headers.Location)));
        Assert.Contains("Total 0.00", Shop.Strip(await shop.Admin.GetStringAsync(second.Headers.Location)));
        Assert.Equal(first.Headers.Location!.ToString().Split("Key=")[1], new ObjectStore().Get(shop.File).OfType<Manager.Model.BillableTimeEntry>().Single(x => x.Key == Guid.Parse(entry)).SalesInvoice.ToString());
    }

    [Fact]
    public async Task An_expense_claim_repaid_through_the_cash_payment_form_leaves_its_payer_owed_nothing_and_a_saved_receipt_default_moves_no_bank_balance()
    {
        var shop = await server.Business("Claims shop");
        // A receipt's form defaults (kept under its type's key) are no receipt.
        var defaults = Manager.Serialization.GetGuidByType(typeof(Manager.Model.BankReceipt)).ToString();
        await shop.Post("/receipt-form?Key=" + defaults, ("Key", defaults), ("BankAccount", shop.Bank), ("Description", "Counter receipt"), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "20"));
        var payer = await shop.Post("/expense-claims-payer-form", ("Name", "Jane"));
        await shop.Post("/expense-claim-form", ("Date", "2026-05-02"), ("Reference", "EC-1"), ("Payer", payer), ("Lines[0].Account", shop.Rent.ToString()), ("Lines[0].Amount", "60"));
        Assert.Contains("Expense claims 60.00", Shop.Strip(await shop.Page("/summary")));

        // The cash payment form's lines offer the payer (and the built-in payroll liabilities); the payer is repaid from the till.
        var till = await shop.Post("/cash-account-form", ("Name", "Till"), ("StartingBalance", "100"));
        var form = await shop.Page("/cash-payment-form");
        Assert.Contains("<option value=\"" + payer + "\">Expense Claims — Jane", form);
        Assert.Contains("<option value=\"" + Manager.Model.ChartOfAccounts.PayrollLiabilities + "\">Payroll liabilities", form);
        await shop.Post("/cash-payment-form", ("Date", "2026-05-09"), ("CashAccount", till), ("Payee", "Jane"), ("Lines[0].Account", payer), ("Lines[0].Amount", "60"));

        Assert.Contains("Payment 1 Jane 60.00 0.00 5/2/2026 Expense Claim EC-1 Jane", Shop.Strip(await shop.Page("/summary-transactions2?To=2026-12-31&Account=" + Manager.Model.ChartOfAccounts.ExpenseClaims + "&Subaccount=" + payer)));
        var summary = Shop.Strip(await shop.Page("/summary"));
        Assert.DoesNotContain("Expense claims", summary);
        Assert.Contains("Cash at bank 1,000.00 Main bank 1,000.00 Cash on hand 40.00", summary);
        Assert.Contains("Main bank 1,000.00", Shop.Strip(await shop.Page("/bank-accounts")));
        Assert.DoesNotContain("Counter receipt", Shop.Strip(await shop.Page("/bank-account-transactions?BankAccount=" + shop.Bank)));
    }

    [Fact]
    public async Task The_expense_claims_drill_down_lists_what_each_payer_is_owed_and_a_payer_s_page_only_the_payer_s_postings()
    {
        var shop = await server.Business("Payers shop");
        var till = await shop.Post("/cash-account-form", ("Name", "Till"), ("StartingBalance", "200"));
        foreach (var (name, claimed, repaid) in new[] { ("Jane", "60", "45"), ("John", "50", "30") })
        {
            var payer = await shop.Post("/expense-claims-payer-form", ("Name", name));
            await shop.Post("/expense-claim-form", ("Date", "2026-05-02"), ("Payer", payer), ("Lines[0].Account", shop.Rent.ToString()), ("Lines[0].Amount", claimed));
            await shop.Post("/cash-payment-form", ("Date", "2026-05-09"), ("CashAccount", till), ("Payee", name), ("Lines[0].Account", payer), ("Lines[0].Amount", repaid));
        }
        var claims = await shop.Page(Shop.Links(await shop.Page("/summary"), "/summary-transactions2").Single(x => x.Contains(Manager.Model.ChartOfAccounts.ExpenseClaims.ToString())));
        Assert.Contains("Name Balance Jane 15.00 John 20.00 35.00", Shop.Strip(claims));
        var jane = Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(claims, "/summary-transactions2").First(x => x.Contains("Name=Jane"))));
        Assert.Contains("Payment 1 Jane 45.00 15.00", jane);
        Assert.DoesNotContain("John", jane);
    }

    [Fact]
    public async Task A_balance_sheet_account_given_the_liabilities_group_shows_as_a_liability()
    {
        var shop = await server.Business("Loan shop");
        var liabilities = Regex.Match(await shop.Page("/balance-sheet-account-form"), "<option value=\"([^\"]+)\">Liabilities<").Groups[1].Value;
        var loan = await shop.Post("/balance-sheet-account-form", ("Name", "Bank loan"), ("Group", liabilities));
        await shop.Post("/bank-receipt-form", ("Date", "2026-07-01"), ("BankAccount", shop.Bank), ("Lines[0].Account", loan), ("Lines[0].Amount", "100"));
        Assert.Contains("Liabilities Bank loan 100.00 Total liabilities 100.00", await shop.Text("/summary"));
        await shop.Post("/balance-sheet-form", ("Date", "2026-12-31"));
        Assert.Contains("Total assets 1,100.00 Less: Liabilities Bank loan 100.00 Net assets 1,000.00",
            Shop.Strip(await shop.Page(Shop.Links(await shop.Page("/balance-sheet-list"), "/balance-sheet-view").Single())));
    }
}
