/*
 * Builds the investment revaluation worksheet: per investment it replays control-account entries
 * up to the report date to compute realized gain at average cost, sets it against gains already
 * booked by investment revaluations, and shows the difference. When any difference is nonzero,
 * those differences are serialized as a proposed investment revaluation behind a button opening
 * its form.
 */
using System.IO;
using FastMember;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.InvestmentRevaluations;
using ProtoBuf;
using Model = Manager.Model;
using Serializer = ProtoBuf.Serializer;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentRevaluationWorksheet;

[ProtoContract]
internal sealed class InvestmentRevaluationWorksheetView : Report2<Model.InvestmentRevaluationWorksheet>
{
    public override string Name => Strings.InvestmentRevaluationWorksheet;

    public override HttpFramework.HttpHandler ParentHandler =>
        new InvestmentRevaluationWorksheetList
        {
            FileID = FileID
        };

    public override HttpFramework.HttpHandler EditHandler => new InvestmentRevaluationWorksheetForm
    {
        FileID = FileID, Key = Key
    };

    public override ViewModel GetViewModel(Model.InvestmentRevaluationWorksheet report)
    {
        var viewModel = new ViewModel { Subtitle = string.Format(Strings.As_at_XXX, report.Date.ToLocalShortDisplayString()) };
        viewModel.Columns.Add(
            new Column
            {
                Name = Strings.CalculatedRealizedGain, NumberStyle = NumberStyle.CurrencyParentheses
            });
        viewModel.Columns.Add(
            new Column
            {
                Name = Strings.AccountedRealizedGain, NumberStyle = NumberStyle.CurrencyParentheses
            });
        viewModel.Columns.Add(
            new Column
            {
                Name = Strings.UnaccountedRealizedGain, NumberStyle = NumberStyle.CurrencyParentheses, IsBold = true
            });
        var baseCurrency = ApplicationData.Get(FileID).Single<BaseCurrency>();
        // Only control-account entries up to the report date count, giving one group and one row
        // per investment.
        var groups = new GeneralLedger(FileID).Where(x => x.Date <= report.Date)
                                              .Where(x => x.GeneralLedgerAccount.IsControlAccountForInvestments)
                                              .GroupBy(x => x.Investment);
        var lines = new List<InvestmentRevaluation.Line>();
        foreach (var group in groups.OrderBy(x => x.Key.GetCodeAndName()))
        {
            var row = new SimpleRow { Name = group.Key.GetCodeAndName(), ExcludeIfZero = true };
            // balance is the running base-amount cost of units held and averageBalance the running
            // quantity held; both restart for each investment.
            decimal balance = 0, averageBalance = 0, calculatedRealizedGain = 0, accountedRealizedGain = 0;
            // Within a date, entries whose quantity is zero or above sort before those below zero, so
            // buys on the same day raise the average before sales use it.
            foreach (var transaction in group.OrderBy(x => x.Date).ThenBy(x => x.Qty.GetValueOrDefault() < 0))
            {
                // Booked revaluations add to accounted gain only; they change neither cost nor
                // quantity.
                if (transaction.Transaction is InvestmentRevaluation)
                {
                    accountedRealizedGain += transaction.BaseAmount;
                    continue;
                }
                // Without a positive quantity held, a negative entry falls to the purchase branch
                // and adds its amount to cost.
                if (transaction.Qty is < 0 && averageBalance > 0)
                {
                    // Share sale
                    var qty = transaction.Qty * -1;
                    // Cost of the units sold at average cost: holding 10 units costing 100,
                    // selling 4 gives 100 / 10 × 4 = 40.
                    var amount = baseCurrency.Round(balance / averageBalance * qty.Value);
                    // For a sale entry with BaseAmount -60, receivable is (-60 + 40) × -1 = 20, a
                    // gain of 20; a loss comes out negative.
                    var receivable = (transaction.BaseAmount + amount) * -1;
                    if (receivable != 0m)
                    {
                        calculatedRealizedGain += receivable;
                    }
                    // That leaves cost 60 for the 6 units still held, so the average is still 10.
                    balance -= amount;
                }
                else
                {
                    balance += transaction.BaseAmount;
                }
                // Quantity is updated after the amount calculation, so a sale uses the quantity
                // held before it.
                averageBalance += transaction.Qty.GetValueOrDefault();
            }
            // Positive means more gain computed than booked; only nonzero differences become lines
            // of the proposed revaluation.
            var unaccountedRealizedGain = calculatedRealizedGain - accountedRealizedGain;
            if (unaccountedRealizedGain != 0)
            {
                lines.Add(new InvestmentRevaluation.Line { Investment = group.Key.Key, RealizedGain = unaccountedRealizedGain });
            }
            row.Cells.Add(new Cell { Value = calculatedRealizedGain });
            row.Cells.Add(
                new Cell
                {
                    Value = accountedRealizedGain,
                    HttpHandler = new InvestmentRevaluationWorksheetAccountedRealizedGainsTransactions
                    {
                        FileID = FileID, Date = report.Date, Investment = group.Key.Key
                    }
                });
            row.Cells.Add(new Cell { Value = unaccountedRealizedGain });
            viewModel.Rows.Add(row);
        }
        viewModel.Rows.Add(new TotalRow());
        if (lines.Any())
        {
            // The proposed revaluation is protobuf-serialized and carried in the button's Data for
            // the form, with a referrer back to this report.
            var investmentRevaluation = new InvestmentRevaluation { Date = report.Date, Lines = [..lines] };
            using var buffer = new MemoryStream();
            Serializer.Serialize(buffer, investmentRevaluation);
            viewModel.CustomButton = new FormButton { Name = Strings.NewInvestmentRevaluation, HttpHandler = new InvestmentRevaluationForm { FileID = FileID, Referrer = ToReferrer() }, Data = buffer.ToArray() };
        }
        return viewModel;
    }
}
