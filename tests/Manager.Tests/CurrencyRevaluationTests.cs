using System.Text.RegularExpressions;
using static Manager.Tests.ServerFixture;

namespace Manager.Tests;

/// <summary>The foreign currency revaluation worksheet and the currency revaluation it fills, over a euro bank account of a
/// business kept in dollars.</summary>
[Collection("server")]
public sealed class CurrencyRevaluationTests(ServerFixture server)
{
    static string Code(string code) => Manager.Model.Master.Currencies.All.Single(x => x.Code == code).Key.ToString();

    /// <summary>A business in dollars with a euro bank account (the euro at 0.8 to start, 0.75 from March) that received
    /// 1,000 EUR in January.</summary>
    async Task<(Shop Shop, string Eur, string Bank)> Euros(string name)
    {
        var shop = await server.Business(name);
        var key = Manager.Serialization.BaseCurrency.ToString();
        await shop.Post("/base-currency-form?Key=" + key, ("Key", key), ("Currency", Code("USD")));
        var eur = await shop.Post("/foreign-currency-form", ("Code", "EUR"), ("Name", "Euro"), ("StartingExchangeRate", "0.8"));
        await shop.Post("/exchange-rate-form", ("Date", "2026-03-01"), ("Rates", "1"), ("Rates[0].Currency", eur), ("Rates[0].Rate", "0.75"));
        var bank = await shop.Post("/bank-account-form", ("Name", "Euro bank"), ("Currency", Code("EUR")));
        await shop.Post("/bank-receipt-form", ("Date", "2026-01-15"), ("BankAccount", bank), ("Lines[0].Account", shop.Sales.ToString()), ("Lines[0].Amount", "1000"));
        return (shop, eur, bank);
    }

    static async Task<string> Worksheet(Shop shop, string date)
    {
        var key = await shop.Post("/foreign-currency-revaluation-worksheet-form", ("Date", date));
        return Shop.Links(await shop.Page("/foreign-currency-revaluation-worksheet-list"), "/foreign-currency-revaluation-worksheet-view").Single(x => x.EndsWith(key));
    }

    static readonly string CashAtBank = Manager.Model.ChartOfAccounts.CashAtBank.ToString();

    [Fact]
    public async Task A_receipt_revalued_at_a_later_rate_shows_its_gain_which_the_revaluation_books_to_foreign_exchange_gain()
    {
        var (shop, _, bank) = await Euros("Euro revaluation shop");
        // 1,000 EUR received at 0.8 stand at 1,250.00; at 0.75 they are worth 1,333.33: a gain of 83.33.
        var view = await Worksheet(shop, "2026-03-31");
        var page = await shop.Admin.GetStringAsync(view);
        Assert.Contains("Cash at bank Euro bank $1,000.00 $0.75 $1,333.33 $1,250.00 $83.33", Shop.Strip(page));
        var button = Shop.Links(page, "/currency-revaluation-form").Single();
        Assert.Matches("name=\"Lines\\[0\\].GainLoss\" value=\"83.33", await shop.Admin.GetStringAsync(button));
        var saved = await shop.Admin.PostAsync(button, Form(("Date", "2026-03-31"), ("Lines[0].Account", CashAtBank), ("Lines[0].BankOrCashAccount", bank), ("Lines[0].GainLoss", "83.33")));
        Assert.Equal(view, saved.Headers.Location?.ToString());

        var booked = await shop.Admin.GetStringAsync(view);
        Assert.Contains("Euro bank $1,000.00 $0.75 $1,333.33 $1,333.33 - -", Shop.Strip(booked));
        Assert.Empty(Shop.Links(booked, "/currency-revaluation-form"));
        Assert.Contains("Foreign exchange gain (loss) $83.33", await shop.Text("/summary"));
    }

    [Fact]
    public async Task A_foreign_accounts_postings_show_in_its_currency_and_their_base_amounts_in_the_base_currency()
    {
        var (shop, _, _) = await Euros("Euro drill-down shop");
        var links = Shop.Links(await shop.Admin.GetStringAsync(await Worksheet(shop, "2026-03-31")), "/foreign-currency-revaluation-worksheet-account-transactions");
        Assert.Contains("1/15/2026 EUR 1,000.00 EUR 1,000.00", Shop.Strip(await shop.Admin.GetStringAsync(links[0])));
        Assert.Contains("1/15/2026 $1,250.00 $1,250.00", Shop.Strip(await shop.Admin.GetStringAsync(links[1])));
    }

    [Fact]
    public async Task A_rate_set_for_one_transaction_values_its_posting_to_the_account_and_the_difference_is_a_currency_gain_or_loss()
    {
        var (shop, _, _) = await Euros("Transaction rate shop");
        var receipt = new ObjectStore().Get(shop.File).OfType<Manager.Model.BankReceipt>().Single().Key;
        Assert.Contains("Sales $1,250.00", await shop.Text("/summary"));
        var form = shop.Url($"/transaction-exchange-rate-form?Transaction={receipt}&Account={shop.Sales}&TransactionCurrency={Code("EUR")}&AccountCurrency={Code("USD")}&ExchangeRate=1.25");
        Assert.Contains("value=\"1.25\"", await shop.Admin.GetStringAsync(form));

        // 1,000 EUR at 1.3 are 1,300 of sales; the bank account keeps their value at the rate of the day, 1,250: 50 lost.
        await shop.Admin.PostAsync(form, Form(("ExchangeRate", "1.3")));
        var summary = await shop.Text("/summary");
        Assert.Contains("Euro bank $1,250.00", summary);
        Assert.Contains("Sales $1,300.00", summary);
        Assert.Contains("Foreign exchange gain (loss) -$50.00", summary);
        Assert.Contains("value=\"1.3\"", await shop.Admin.GetStringAsync(form));

        await shop.Admin.PostAsync(form, Form(("ExchangeRate", "")));
        Assert.Contains("Sales $1,250.00", await shop.Text("/summary"));
    }

    [Fact]
    public async Task An_exchange_rate_reopened_on_its_form_keeps_its_decimals_and_saved_unchanged_values_the_euros_as_before()
    {
        var (shop, eur, _) = await Euros("Rate decimals shop");
        var key = await shop.Post("/exchange-rate-form", ("Date", "2026-03-15"), ("Rates", "1"), ("Rates[0].Currency", eur), ("Rates[0].Rate", "0.625"));
        var rate = Regex.Match(await shop.Page("/exchange-rate-form?Key=" + key), @"viewModel\.Rates\(\)\[0\]\.Rate\(""([^""]*)""\)").Groups[1].Value;
        Assert.Equal("0.625", rate);
        // Saved as the form holds it: 1,000 EUR at 0.625 are worth 1,600.00 (at 0.63, 1,587.30).
        await shop.Post("/exchange-rate-form?Key=" + key, ("Key", key), ("Date", "2026-03-15"), ("Rates", "1"), ("Rates[0].Currency", eur), ("Rates[0].Rate", rate));
        Assert.Contains("Euro bank $1,000.00 $0.63 $1,600.00 $1,250.00 $350.00", Shop.Strip(await shop.Admin.GetStringAsync(await Worksheet(shop, "2026-03-31"))));
    }

    // The rules the worksheet rests on.

    [Fact]
    public async Task The_rate_in_force_at_the_date_values_the_balance_and_euros_spent_at_more_than_their_average_cost_realize_part_of_the_gain()
    {
        var (shop, eur, bank) = await Euros("Euro rules shop");
        // In February the starting rate is still in force (March's is later): nothing to revalue.
        var february = await shop.Admin.GetStringAsync(await Worksheet(shop, "2026-02-28"));
        Assert.Contains("Euro bank $1,000.00 $0.80 $1,250.00 $1,250.00 -", Shop.Strip(february));
        Assert.Empty(Shop.Links(february, "/currency-revaluation-form"));

        // 400 EUR spent at 0.75 are booked at 533.33 though they cost 500.00 (the average 1.25): 33.33 of the gain is realized.
        await shop.Post("/bank-payment-form", ("Date", "2026-03-10"), ("BankAccount", bank), ("Lines[0].Account", shop.Rent.ToString()), ("Lines[0].Amount", "400"));
        var view = await Worksheet(shop, "2026-03-31");
        var page = await shop.Admin.GetStringAsync(view);
        Assert.Contains("Euro bank $600.00 $0.75 $800.00 $716.67 $83.33 $83.33 Realized currency gains / losses EUR - Euro $600.00 $750.00 $716.67 $33.33", Shop.Strip(page));
        Assert.Contains("1/15/2026 $1,250.00 3/10/2026 -$500.00 $750.00",
            Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(page, "/foreign-currency-revaluation-worksheet-realized-gains").Single())));

        // Booked, the realized part moves within foreign exchange gain (the line carries the whole gain) and both are cleared.
        await shop.Admin.PostAsync(Shop.Links(page, "/currency-revaluation-form").Single(), Form(("Date", "2026-03-31"), ("Lines[0].Account", CashAtBank), ("Lines[0].BankOrCashAccount", bank),
            ("Lines[0].GainLoss", "83.33"), ("RealizedGains[0].Currency", eur), ("RealizedGains[0].RealizedGainLoss", "33.33")));
        var booked = await shop.Admin.GetStringAsync(view);
        Assert.Contains("Euro bank $600.00 $0.75 $800.00 $800.00 - - Realized currency gains / losses EUR - Euro $600.00 $750.00 $750.00 -", Shop.Strip(booked));
        Assert.Contains("3/10/2026 -$533.33 3/31/2026 $33.33 $750.00",
            Shop.Strip(await shop.Admin.GetStringAsync(Shop.Links(booked, "/foreign-currency-revaluation-worksheet-currency-base-amount-transactions").Single())));
        Assert.Contains("Foreign exchange gain (loss) $83.33", await shop.Text("/summary"));
    }
}
