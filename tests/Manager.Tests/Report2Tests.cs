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
}
