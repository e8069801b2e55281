/*
 * Builds the cash account summary view model, with one column per report period. It collects every
 * receipt, payment and cash transaction line on the chosen cash account and groups them by the
 * counter general ledger account, meaning the lines not on cash on hand. Each account then appears
 * twice, under Inflows and under Outflows. Below those groups come a net total row, the opening
 * cash balance, inter-account transfers if any exist, and a closing total row. Every inflow and
 * outflow cell links to a CashAccountSummaryTransactions drill-down for the same account, cash
 * account and period.
 */
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashAccountSummary
{
    sealed class CashAccountSummaryView : Report2<Manager.Model.CashAccountSummary>
    {
        public override string Name => Strings.CashAccountSummary;

        public override HttpFramework.HttpHandler ParentHandler => new CashAccountSummaryList() { FileID = this.FileID };

        public override HttpFramework.HttpHandler EditHandler => new CashAccountSummaryForm() { FileID = this.FileID, Key = this.Key };

        public override ViewModel GetViewModel(Manager.Model.CashAccountSummary report)
        {
            var viewModel = new ViewModel();
            // The subtitle always uses the first period, whatever the number of columns.
            viewModel.Subtitle = string.Format(Strings.For_the_period_from_XXX_to_XXX, report.Periods?[0].FromDate.ToLocalShortDisplayString(), report.Periods?[0].ToDate.ToLocalShortDisplayString());
            // Without a cash account, or when the account no longer exists, the view shows only
            // the subtitle.
            if (!report.CashAccount.HasValue)
                return viewModel;

            CashAccount cashAccount = ApplicationData.Get(this.FileID).OfType<CashAccount>().SingleOrDefault(x => x.Key == report.CashAccount.Value);
            if (cashAccount == null)
                return viewModel;
            viewModel.Subtitle2 = cashAccount.NameWithCode;

            // Each column is headed by its period's end date, and only the first column is bold.
            for (int i = 0; i < (report.Periods?.Length ?? 0); i++)
            {
                string header = report.Periods[i].ToDate.ToLocalShortDisplayString();
                viewModel.Columns.Add(new Column() { Name = header, NumberStyle = NumberStyle.CurrencyParentheses, IsBold = i == 0 });
            }

            // The lines are not filtered by date here; each cell applies its own period's range
            // later.
            var accounts = new GeneralLedger(this.FileID)
                .Where(x => !x.GeneralLedgerAccount.IsCashOnHand && (x.Transaction is Receipt || x.Transaction is Payment || x.Transaction is CashTransaction) && x.CashAccount?.Key == cashAccount.Key)
                .GroupBy(x => x.GeneralLedgerAccount);

            // The first pass (j = 0) builds Inflows and the second builds Outflows; IsLess marks
            // the outflow group.
            for (int j = 0; j < 2; j++)
            {
                string label = j == 0 ? Strings.Inflows : Strings.Outflows;
                var title = new GroupRow()
                {
                    Name = label,
                    IsLess = j == 1
                };
                foreach (IGrouping<IGeneralLedgerAccount, GeneralLedgerTransaction> account in accounts.OrderBy(x => report.AccountCodes ? x.Key.GetCodeAndName() : x.Key.GetName()))
                {
                    // A row may be hidden when it is zero if the report asks for that, or
                    // otherwise if its profit and loss or balance sheet account is inactive.
                    bool excludeIfZero = report.ExcludeZeroBalances;
                    if (!excludeIfZero)
                    {
                        if (account.Key is ProfitAndLossStatementAccount profitAndLossStatementAccount)
                            excludeIfZero = profitAndLossStatementAccount.Inactive;
                        if (account.Key is BalanceSheetAccount balanceSheetAccount)
                            excludeIfZero = balanceSheetAccount.Inactive;
                    }
                    var row = new SimpleRow() { Name = report.AccountCodes ? account.Key.GetCodeAndName() : account.Key.GetName(), ExcludeIfZero = excludeIfZero };
                    for (int i = 0; i < (report.Periods?.Length ?? 0); i++)
                    {
                        GeneralLedgerTransaction[] balance = account.Where(x => x.Date >= report.Periods[i].FromDate && x.Date <= report.Periods[i].ToDate).ToArray();
                        decimal amount = 0;
                        // Inflows sum the negative amounts and flip the sign: lines of -100 and
                        // -50 give 150. Outflows sum the positive amounts and also negate them, so
                        // a line of 80 gives -80.
                        if (j == 0) amount = balance.Where(x => x.TransactionAmount < 0).Sum(x => x.TransactionAmount) * -1;
                        if (j == 1) amount = balance.Where(x => x.TransactionAmount > 0).Sum(x => x.TransactionAmount) * -1;
                        // The drill-down uses the same sign split: Debits (negative amounts) for
                        // inflows and Credits (positive amounts) for outflows.
                        row.Cells.Add(new Cell()
                        {
                            Value = amount,
                            HttpHandler = new CashAccountSummaryTransactions()
                            {
                                FileID = this.FileID,
                                GeneralLedgerAccount = account.Key.Key,
                                CashAccount = report.CashAccount.Value,
                                From = report.Periods[i].FromDate,
                                To = report.Periods[i].ToDate,
                                Debits = j == 0,
                                Credits = j == 1
                            }
                        });
                    }
                    title.Rows.Add(row);
                }
                viewModel.Rows.Add(title);
            }

            // The net change row is added without cells of its own.
            viewModel.Rows.Add(new TotalRow() { Name = Strings.NetIncreaseOrDecreaseInCashHeld });

            // Despite the variable's name, this row holds each period's opening balance: the sum
            // of cash-on-hand amounts dated strictly before that period's start date.
            var cashAtEnd = new SimpleRow() { Name = Strings.CashAtTheBeginningOfThePeriod };
            for (int i = 0; i < (report.Periods?.Length ?? 0); i++)
            {
                decimal amount = new GeneralLedger(this.FileID)
                    .Where(x => x.GeneralLedgerAccount.IsCashOnHand && x.CashAccount.Key == report.CashAccount.Value && x.Date < report.Periods[i].FromDate)
                    .Sum(x => x.AccountAmount);
                cashAtEnd.Cells.Add(new Cell() { Value = amount });
            }
            viewModel.Rows.Add(cashAtEnd);

            // Transfers are gathered once across all dates; the row appears only if at least one
            // exists, and then has a cell for every period.
            var transfers = new GeneralLedger(this.FileID)
                .Where(x => x.GeneralLedgerAccount.IsCashOnHand && x.Transaction is InterAccountTransfer && x.CashAccount?.Key == cashAccount.Key)
                .ToArray();
            if (transfers.Any())
            {
                var interAccountTransfers = new SimpleRow() { Name = Strings.InterAccountTransfers };
                for (int i = 0; i < (report.Periods?.Length ?? 0); i++)
                {
                    // Period bounds are inclusive at both ends, matching the inflow and outflow
                    // cells.
                    decimal amount = transfers
                        .Where(x => x.Date >= report.Periods[i].FromDate && x.Date <= report.Periods[i].ToDate)
                        .Sum(x => x.AccountAmount);
                    interAccountTransfers.Cells.Add(new Cell() { Value = amount });
                }
                viewModel.Rows.Add(interAccountTransfers);
            }

            // The closing total row is added last, again with no cells of its own.
            viewModel.Rows.Add(new TotalRow() { Name = Strings.CashAtTheEndOfThePeriod });

            return viewModel;
        }
    }
}
