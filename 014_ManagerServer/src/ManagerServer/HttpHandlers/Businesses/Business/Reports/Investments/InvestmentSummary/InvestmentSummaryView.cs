/*
 * Builds the investment summary: for each investment with a nonzero quantity held at the report
 * date, it shows quantity, average cost and total base-amount cost from control-account entries.
 * When the report carries at least one usable market price, three more columns give price, market
 * value and unrealized gain. A total row closes the table.
 */
using FastMember;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ProtoBuf;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentSummary;

[ProtoContract]
internal sealed class InvestmentSummaryView : Report2<Model.InvestmentSummary>
{
    public override string Name => Strings.InvestmentSummary;

    public override HttpFramework.HttpHandler ParentHandler => new InvestmentSummaryList { FileID = FileID };

    public override HttpFramework.HttpHandler EditHandler => new InvestmentSummaryForm { FileID = FileID, Key = Key };

    public override ViewModel GetViewModel(Model.InvestmentSummary report)
    {
        var viewModel = new ViewModel { Subtitle = string.Format(Strings.As_at_XXX, report.Date.ToLocalShortDisplayString()) };
        viewModel.Columns.Add(
            new Column
            {
                Name = Strings.Qty, NumberStyle = NumberStyle.Quantity, HideTotals = true
            });
        viewModel.Columns.Add(
            new Column
            {
                Name = Strings.AverageCost, NumberStyle = NumberStyle.CurrencyParentheses, HideTotals = true
            });
        viewModel.Columns.Add(
            new Column
            {
                Name = Strings.TotalCost, NumberStyle = NumberStyle.CurrencyParentheses, IsBold = true
            });
        viewModel.Footer = report.Footer;
        // Market columns appear only if some price names an investment and is above zero; a null
        // price list gives false.
        var showMarketPrice = report.MarketPrices?.Any(
            x => x is { Investment: not null, MarketPrice: > 0m }) ?? false;
        if (showMarketPrice)
        {
            viewModel.Columns.Add(
                new Column
                {
                    Name = Strings.MarketPrice, NumberStyle = NumberStyle.CurrencyParentheses, HideTotals = true
                });
            viewModel.Columns.Add(
                new Column
                {
                    Name = Strings.MarketValue, NumberStyle = NumberStyle.CurrencyParentheses
                });
            viewModel.Columns.Add(
                new Column
                {
                    Name = Strings.UnrealizedGains, NumberStyle = NumberStyle.CurrencyParentheses, IsBold = true
                });
        }
        var baseCurrency = ApplicationData.Get(FileID).Single<BaseCurrency>();
        // CalculateCapitalGainsOnInvestments runs over the whole ledger before the date cutoff and
        // control-account filter are applied.
        foreach (var group in new GeneralLedger(FileID).CalculateCapitalGainsOnInvestments()
                                                       .Where(x => x.Date <= report.Date)
                                                       .Where(x => x.GeneralLedgerAccount.IsControlAccountForInvestments)
                                                       .GroupBy(x => x.Investment)
                                                       .OrderBy(x => x.Key.GetCodeAndName()))
        {
            var row = new SimpleRow { Name = group.Key.GetCodeAndName(), ExcludeIfZero = true };
            var qty = group.Sum(x => x.Qty.GetValueOrDefault());
            // A zero net quantity means nothing is held; skipping it also avoids dividing by zero
            // below.
            if (qty == 0m)
            {
                continue;
            }
            var totalBaseAmount = group.Sum(x => x.BaseAmount);
            // Average cost per unit: total cost 1234.56 over qty 10 gives 123.456, rounded by the
            // base currency, e.g. to 123.46 with two decimals.
            var average = baseCurrency.Round(totalBaseAmount / qty);
            row.Cells.Add(new Cell { Value = qty });
            row.Cells.Add(new Cell { Value = average });
            row.Cells.Add(new Cell { Value = totalBaseAmount });
            if (showMarketPrice)
            {
                // The first price entry for this investment wins; with none, the price stays null
                // and the three market cells hold null.
                var marketPrice = report.MarketPrices.FirstOrDefault(x => x.Investment == group.Key.Key)?.MarketPrice;
                decimal? marketValue = null;
                decimal? unrealizedGains = null;
                if (marketPrice.HasValue)
                {
                    // Quantity 10 at price 12.5 gives market value 125; against total cost 100 the
                    // unrealized gain is 25.
                    marketValue = baseCurrency.Round(qty * marketPrice.Value);
                    unrealizedGains = marketValue - totalBaseAmount;
                }
                // The market cells are added even when null, so every row has as many cells as
                // there are columns.
                row.Cells.Add(new Cell { Value = marketPrice });
                row.Cells.Add(new Cell { Value = marketValue });
                row.Cells.Add(new Cell { Value = unrealizedGains });
            }
            viewModel.Rows.Add(row);
        }
        viewModel.Rows.Add(new TotalRow());
        return viewModel;
    }
}
