using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>A receipt against an invoice entered through the bank receipt form's lines grid, and the balance sheet and the
/// profit and loss statement that show it.</summary>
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

        Assert.Contains("Total 280.00", Shop.Strip(await shop.Admin.GetStringAsync(created.Headers.Location)));
        // 1,000 to start and 200 received; 4 hours at 70 billed (280), 80 still due.
        Assert.Contains("Assets Cash at bank 1,200.00 Accounts receivable 80.00 Total assets 1,280.00 Net assets 1,280.00 Equity Retained earnings 1,000.00 Retained earnings (current) 280.00 Total equity 1,280.00",
            Shop.Strip(await shop.Page("/balance-sheet-list?Date=2026-12-31")));
        Assert.Contains("Income Work in progress income 280.00 Net profit (loss) 280.00", Shop.Strip(await shop.Page("/profit-and-loss-statement-list?From=2026-01-01&To=2026-12-31")));
    }
}
