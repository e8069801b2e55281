using System.Net;
using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>The newer reports (Report2, TransactionViewer over the general ledger), the billable time report and the
/// quantities to receive, each over transactions entered through the pages.</summary>
[Collection("server")]
public sealed class Report2Tests(ServerFixture server)
{
    [Fact]
    public async Task The_cash_account_summary_shows_a_cash_accounts_receipts_and_payments_by_account_with_its_opening_transfers_and_closing_cash()
    {
        var shop = await server.Business("Cash account summary shop");
        var till = await shop.Post("/cash-account-form", ("Name", "Till"), ("StartingBalance", "100"));
        await shop.Post("/cash-receipt-form", ("Date", "2026-03-05"), ("CashAccount", till), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "150"));
        await shop.Post("/cash-receipt-form", ("Date", "2026-02-05"), ("CashAccount", till), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "20"));
        await shop.Post("/cash-payment-form", ("Date", "2026-03-10"), ("CashAccount", till), ("Lines[0].Account", shop.Rent.ToString()), ("Lines[0].Amount", "80"));
        await shop.Post("/inter-account-transfer-form", ("Date", "2026-03-12"), ("PaidFrom", shop.Bank), ("ReceivedIn", till), ("Amount", "30"));

        var report = await shop.Post("/cash-account-summary-form", ("CashAccount", till), ("Periods[0].FromDate", "2026-03-01"), ("Periods[0].ToDate", "2026-03-31"), ("ExcludeZeroBalances", "true"));
        Assert.Contains("/cash-account-summary-view?", await shop.Page("/cash-account-summary-list"));
        var view = await shop.Page("/cash-account-summary-view?Key=" + report);
        // 120 at the beginning (100 opening, 20 in February); 150 in, 80 out, 30 transferred in: 220 at the end.
        Assert.Contains("Inflows Sales 150.00 Less: Outflows Rent 80.00 Net increase (decrease) in cash held 70.00 Cash at the beginning of the period 120.00 Inter Account Transfers 30.00 Cash at the end of the period 220.00", Shop.Strip(view));
        var drill = Shop.Links(view, "/cash-account-summary-transactions");
        Assert.Contains("3/5/2026 150.00 150.00", Shop.Strip(await shop.Admin.GetStringAsync(drill[0])));
        Assert.Contains("3/10/2026 80.00 80.00", Shop.Strip(await shop.Admin.GetStringAsync(drill[1])));
    }

    [Fact]
    public async Task The_investment_worksheet_books_the_gain_on_units_sold_at_their_average_cost_and_the_summary_values_what_is_left()
    {
        var shop = await server.Business("Investment shop");
        var acme = await shop.Post("/investment-form", ("Name", "Acme shares"), ("Code", "ACM"));
        await shop.Post("/bank-payment-form", ("Date", "2026-01-10"), ("BankAccount", shop.Bank), ("Lines[0].Account", acme), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "1000"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-02-10"), ("BankAccount", shop.Bank), ("Lines[0].Account", acme), ("Lines[0].Qty", "4"), ("Lines[0].Amount", "500"));

        // 4 of 10 units costing 1,000 cost 400 and fetched 500: a gain of 100 that no revaluation has booked yet.
        var worksheet = await shop.Post("/investment-revaluation-worksheet-form", ("Date", "2026-03-31"));
        var list = await shop.Page("/investment-revaluation-worksheet-list");
        var view = Shop.Links(list, "/investment-revaluation-worksheet-view").Single();
        Assert.Contains("ACM - Acme shares 100.00 - 100.00", Shop.Strip(await shop.Admin.GetStringAsync(view)));
        var button = Shop.Links(await shop.Admin.GetStringAsync(view), "/investment-revaluation-form").Single();
        Assert.Matches("name=\"Lines\\[0\\].RealizedGain\" value=\"100", await shop.Admin.GetStringAsync(button));
        var saved = await shop.Admin.PostAsync(button, Form(("Date", "2026-03-31"), ("Lines[0].Investment", acme), ("Lines[0].RealizedGain", "100")));
        Assert.Equal(view, saved.Headers.Location?.ToString());

        var booked = await shop.Admin.GetStringAsync(view);
        Assert.Contains("ACM - Acme shares 100.00 100.00 -", Shop.Strip(booked));
        Assert.Empty(Shop.Links(booked, "/investment-revaluation-form"));
        Assert.Contains("3/31/2026 100.00", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(booked, "/investment-revaluation-worksheet-accounted-realized-gains-transactions").Single())));

        // 6 units left at 100 each; at 120 they are worth 720.
        var summary = await shop.Post("/investment-summary-form", ("Date", "2026-03-31"), ("MarketPrices[0].Investment", acme), ("MarketPrices[0].MarketPrice", "120"));
        Assert.Contains("/investment-summary-view?", await shop.Page("/investment-summary-list"));
        Assert.Contains("ACM - Acme shares 6.00 100.00 600.00 120.00 720.00 120.00 600.00 720.00 120.00", Shop.Strip(await shop.Page("/investment-summary-view?Key=" + summary)));
    }

    [Fact]
    public async Task The_inventory_worksheet_revalues_what_is_on_hand_at_its_latest_costs_and_the_quantity_and_value_reports_follow_the_item()
    {
        var shop = await server.Business("Inventory shop");
        var widget = await shop.Post("/inventory-item-form", ("Name", "Widget"), ("Code", "W1"));
        var shelf = Guid.NewGuid();
        new ObjectStore().Put(shop.File, new Manager.Model.InventoryLocation { Key = shelf, Name = "Shelf" });
        var till = await shop.Post("/cash-account-form", ("Name", "Till"));
        await shop.Post("/bank-payment-form", ("Date", "2026-01-05"), ("BankAccount", shop.Bank), ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "100"));
        await shop.Post("/cash-payment-form", ("Date", "2026-01-20"), ("CashAccount", till), ("InventoryLocation", shelf.ToString()), ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "20"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-02-01"), ("BankAccount", shop.Bank), ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "300"));

        // 10 left at the average of 15 (150); at the latest cost, the 10 at 20 bought last, they are worth 200.
        var worksheet = await shop.Post("/inventory-revaluation-worksheet-form", ("Date", "2026-03-31"));
        var view = Shop.Links(await shop.Page("/inventory-revaluation-worksheet-list"), "/inventory-revaluation-worksheet-view").Single();
        var page = await shop.Admin.GetStringAsync(view);
        Assert.Contains("W1 - Widget 150.00 200.00 50.00", Shop.Strip(page));
        Assert.Contains("1/5/2026 100.00 1/20/2026 200.00 2/1/2026 -150.00 150.00", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(page, "/inventory-revaluation-worksheet-current-balance-transactions").Single())));
        Assert.Contains("1/20/2026 200.00 200.00", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(page, "/inventory-revaluation-worksheet-amount-transactions").Single())));
        var button = Shop.Links(page, "/inventory-revaluation-form").Single();
        await shop.Admin.PostAsync(button, Form(("Date", "2026-03-31"), ("Lines[0].InventoryItem", widget), ("Lines[0].Amount", "50")));
        Assert.Contains("W1 - Widget 200.00 200.00 - 200.00 200.00 - Nothing is required.", Shop.Strip(await shop.Admin.GetStringAsync(view)));

        // The 10 bought into the till stand on its shelf; the rest, in and out through the bank, at no location.
        var locations = await shop.Page("/inventory-quantity-by-location");
        Assert.Contains("Shelf Unspecified Total Widget 10.00 - 10.00", Shop.Strip(locations));
        Assert.Contains("1/20/2026 10.00 10.00", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(locations, "/inventory-quantity-by-location-transactions")[0])));

        var movement = await shop.Post("/inventory-value-movement-form", ("From", "2026-01-15"), ("To", "2026-03-31"));
        Assert.Contains("W1 - Widget 100.00 200.00 -150.00 50.00 200.00", Shop.Strip(await shop.Page("/inventory-value-movement-view?Key=" + movement)));
    }

    [Fact]
    public async Task The_billable_time_report_shows_time_added_to_unbilled_billable_time_and_billed_by_sales_invoices()
    {
        var shop = await server.Business("Billable time shop");
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        // A new sales invoice is dated today: the time is entered before it.
        var today = Manager.DateTimeWithTimeZone.Today;
        string Day(int days) => today.AddDays(days).ToString("yyyy-MM-dd");
        await shop.Post("/billable-time-entry-form", ("Date", Day(-20)), ("Customer", customer), ("Description", "Design"), ("Hours", "2"), ("HourlyRate", "50"));
        await shop.Post("/billable-time-entry-form", ("Date", Day(-5)), ("Customer", customer), ("Description", "Build"), ("Hours", "1"), ("Minutes", "30"), ("HourlyRate", "40"));
        await shop.Post("/work-in-progress-report-form", ("From", Day(-10)), ("To", Day(1)));
        var view = Shop.Links(await shop.Page("/work-in-progress-report-list"), "/work-in-progress-report-view").Single();
        Assert.Contains("Acme 100.00 60.00 - - 160.00", Shop.Strip(await shop.Admin.GetStringAsync(view)));

        // The design time billed on a sales invoice leaves unbilled billable time.
        var next = (await shop.Admin.PostAsync(shop.Url("/select-customer-for-sales-invoice-form"), Form(("Customer", customer)))).Headers.Location!.ToString();
        var design = Regex.Match(await shop.Admin.GetStringAsync(next), "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value;
        await shop.Admin.PostAsync(next, Form(("Items", design)));
        Assert.Contains("Acme 100.00 60.00 (100.00) - 60.00", Shop.Strip(await shop.Admin.GetStringAsync(view)));
        Assert.Contains("Sales Invoice Sales Invoice #1 -100.00 Edit " + today.AddDays(-5).ToString("M/d/yyyy") + " Billable time Build 60.00 Edit " + today.AddDays(-20).ToString("M/d/yyyy") + " Billable time Design 100.00",
            Shop.Strip(await shop.Page("/work-in-progress-transactions?CustomerID=" + customer)));
    }

    [Fact]
    public async Task What_a_purchase_order_has_to_receive_goes_to_a_goods_receipt_and_what_it_receives_leaves_the_rest_on_order()
    {
        var shop = await server.Business("Goods receipt shop");
        var widget = await shop.Post("/inventory-item-form", ("Name", "Widget"));
        var bolt = await shop.Post("/inventory-item-form", ("Name", "Bolt"));
        var supplier = await shop.Post("/supplier-form", ("Name", "Parts Co"));
        var order = await shop.Post("/purchase-order-form", ("Date", "2026-03-01"), ("Reference", "PO1"), ("Supplier", supplier),
            ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "5"), ("Lines[1].Item", bolt), ("Lines[1].Qty", "2"), ("Lines[1].Amount", "1"));
        var page = "/purchase-order-qty-to-receive?PurchaseOrder=" + order;
        Assert.Contains("Widget 10.00 Bolt 2.00", Shop.Strip(await shop.Page(page)));

        // The widgets ticked make a goods receipt for all ten on the order; four come in.
        var widgets = Regex.Matches(await shop.Page(page), "name=\"Items\" value=\"([^\"]+)\"")[0].Groups[1].Value;
        var receipt = (await shop.Admin.PostAsync(shop.Url(page), Form(("Items", widgets)))).Headers.Location!.ToString();
        var form = await shop.Admin.GetStringAsync(receipt);
        Assert.Matches("(?s)name=\"PurchaseOrder\">.*value=\"" + order + "\" selected>#PO1.*value=\"" + widget + "\" selected>Widget.*name=\"Lines\\[0\\].Qty\" value=\"10", form);
        Assert.DoesNotContain("Lines[1].Qty\" value", form);
        await shop.Admin.PostAsync(receipt, Form(("Date", "2026-03-15"), ("Supplier", supplier), ("PurchaseOrder", order), ("Lines[0].Item", widget), ("Lines[0].Qty", "4")));
        Assert.Contains("Widget 6.00 Bolt 2.00", Shop.Strip(await shop.Page(page)));

        var supplierPage = await shop.Page("/supplier-qty-to-receive2?Supplier=" + supplier);
        Assert.Contains("3/1/2026 PO1 Parts Co 12.00 4.00 8.00", Shop.Strip(supplierPage));
        Assert.Contains("Reference PO1 Supplier Parts Co", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(supplierPage, "/purchase-order-view").Single())));
        var drill = Shop.Links(await shop.Page(page), "/purchase-order-qty-to-receive-transactions")[0];
        Assert.Contains("3/15/2026 Goods Receipt -4.00 6.00 Edit 3/1/2026 Purchase Order 10.00 10.00 6.00", Shop.Strip(await shop.Admin.GetStringAsync(drill)));
    }

    // The rules the reports rest on.

    [Fact]
    public async Task Time_billed_for_less_than_it_was_entered_at_is_written_off_and_a_foreign_currency_account_is_revalued_over_the_period()
    {
        var shop = await server.Business("Write-off shop");
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        var today = Manager.DateTimeWithTimeZone.Today;
        var entry = await shop.Post("/billable-time-entry-form", ("Date", today.AddDays(-3).ToString("yyyy-MM-dd")), ("Customer", customer), ("Description", "Design"), ("Hours", "2"), ("HourlyRate", "50"));
        var next = (await shop.Admin.PostAsync(shop.Url("/select-customer-for-sales-invoice-form"), Form(("Customer", customer)))).Headers.Location!.ToString();
        await shop.Admin.PostAsync(next, Form(("Items", Regex.Match(await shop.Admin.GetStringAsync(next), "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value)));
        // Three hours had been worked: the invoice bills 100 of the 150, the other 50 are written off.
        await shop.Post("/billable-time-entry-form?Key=" + entry, ("Hours", "3"));
        await shop.Post("/work-in-progress-report-form", ("From", today.AddDays(-10).ToString("yyyy-MM-dd")), ("To", today.ToString("yyyy-MM-dd")));
        Assert.Contains("Acme - 150.00 (100.00) (50.00) -", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(await shop.Page("/work-in-progress-report-list"), "/work-in-progress-report-view").Single())));

        // 110 EUR held (212.50 in dollars) are worth 220.00 at the end of March (0.5) and 275.00 at the end of April (0.4).
        var key = Manager.Serialization.BaseCurrency.ToString();
        string Code(string code) => Manager.Model.Master.Currencies.All.Single(x => x.Code == code).Key.ToString();
        await shop.Post("/base-currency-form?Key=" + key, ("Key", key), ("Currency", Code("USD")));
        var eur = await shop.Post("/foreign-currency-form", ("Code", "EUR"), ("Name", "Euro"), ("StartingExchangeRate", "0.8"));
        await shop.Post("/exchange-rate-form", ("Date", "2026-03-01"), ("Rates", "1"), ("Rates[0].Currency", eur), ("Rates[0].Rate", "0.5"));
        await shop.Post("/exchange-rate-form", ("Date", "2026-04-01"), ("Rates", "1"), ("Rates[0].Currency", eur), ("Rates[0].Rate", "0.4"));
        var bank = await shop.Post("/bank-account-form", ("Name", "Euro bank"), ("Currency", Code("EUR")), ("StartingBalance", "10"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-03-10"), ("BankAccount", bank), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "100"));
        Assert.Contains("4/30/2026 Foreign exchange revaluation $55.00 $55.00",
            Shop.Strip(await shop.Page("/cash-flow-statement-adjustment-transactions?From=2026-04-01&To=2026-04-30&Account=" + Manager.Model.ChartOfAccounts.CashAtBank)));
    }

    [Fact]
    public async Task In_Norwegian_time_billed_for_more_than_it_was_entered_at_is_written_on_under_another_word_than_a_write_off()
    {
        var shop = await server.Business("Norwegian write-on shop");
        var customer = await shop.Post("/customer-form", ("Name", "Acme"));
        var today = Manager.DateTimeWithTimeZone.Today;
        var entry = await shop.Post("/billable-time-entry-form", ("Date", today.AddDays(-3).ToString("yyyy-MM-dd")), ("Customer", customer), ("Description", "Design"), ("Hours", "2"), ("HourlyRate", "50"));
        var next = (await shop.Admin.PostAsync(shop.Url("/select-customer-for-sales-invoice-form"), Form(("Customer", customer)))).Headers.Location!.ToString();
        await shop.Admin.PostAsync(next, Form(("Items", Regex.Match(await shop.Admin.GetStringAsync(next), "name=\"Items\" value=\"([^\"]+)\"").Groups[1].Value)));
        // One hour had been worked: the invoice bills 100 for 50 of time, the other 50 are written on.
        await shop.Post("/billable-time-entry-form?Key=" + entry, ("Hours", "1"));
        await shop.Admin.PostAsync("/language-form", Form(("Key", Manager.Serialization.Language.ToString()), ("Value", "no")));
        try
        {
            var text = Shop.Strip(await shop.Page("/summary-transactions2?To=" + today.ToString("yyyy-MM-dd") + "&Account=" + Manager.Model.ChartOfAccounts.WorkInProgress));
            Assert.Contains("Oppskrivning", text);
            Assert.DoesNotContain("Avrunding", text);
        }
        finally
        {
            await shop.Admin.PostAsync("/language-form", Form(("Key", Manager.Serialization.Language.ToString()), ("Value", "en-US")));
        }
    }

    [Fact]
    public async Task The_inventory_worksheet_takes_the_part_of_the_oldest_cost_still_on_hand()
    {
        var shop = await server.Business("Part cost shop");
        var widget = await shop.Post("/inventory-item-form", ("Name", "Widget"));
        await shop.Post("/bank-payment-form", ("Date", "2026-01-05"), ("BankAccount", shop.Bank), ("Lines[0].Item", widget), ("Lines[0].Qty", "10"), ("Lines[0].Amount", "100"));
        await shop.Post("/bank-payment-form", ("Date", "2026-01-20"), ("BankAccount", shop.Bank), ("Lines[0].Item", widget), ("Lines[0].Qty", "4"), ("Lines[0].Amount", "80"));
        await shop.Post("/bank-receipt-form", ("Date", "2026-02-01"), ("BankAccount", shop.Bank), ("Lines[0].Item", widget), ("Lines[0].Qty", "8"), ("Lines[0].Amount", "300"));
        // 6 on hand: the 4 bought last (80) and 2 of the 10 before them (20); at the average they stand at 180 / 14 * 6.
        await shop.Post("/inventory-revaluation-worksheet-form", ("Date", "2026-03-31"));
        var page = await shop.Admin.GetStringAsync(Shop.Links(await shop.Page("/inventory-revaluation-worksheet-list"), "/inventory-revaluation-worksheet-view").Single());
        Assert.Contains("Widget 77.14 100.00 22.86", Shop.Strip(page));
        Assert.Contains("1/20/2026 80.00 1/5/2026 20.00 100.00", Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(page, "/inventory-revaluation-worksheet-amount-transactions").Single())));
    }
}
