/*
 * Builds the starting balances report. Each balance sheet part becomes a group with one row per
 * account, holding its summed opening balance in a Debit or a Credit column. Rows still appear
 * when they are zero, except for the Suspense and StartingBalanceEquity accounts. Every cell
 * except those of StartingBalanceEquity links to a viewer of that account's non-zero
 * opening-balance transactions.
 */
using System.Linq;
using ManagerServer.Extensions;

using Strings = ManagerServer.Globalization.Strings;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.StartingBalances
{
    sealed class StartingBalances : Report
    {
        public override string Name => Strings.StartingBalances;

        public override ViewModel GetViewModel()
        {
            var startDate = this.GetOpeningBalancesDate();

            var startingBalances = new ViewModel
            {
                Title = Strings.StartingBalances,
                Subtitle = string.Format(Strings.As_at_XXX, startDate.ToLocalShortDisplayString()),
                ShowZeroes = true,
            };
            startingBalances.Columns.Add(new Column { Name = Strings.Debit, IsBold = true, Total = true, ShowZero = true, NumberStyle = NumberStyle.Currency });
            startingBalances.Columns.Add(new Column { Name = Strings.Credit, IsBold = true, Total = true, ShowZero = true, NumberStyle = NumberStyle.Currency });

            // Uses the same arguments as StartingBalanceTransactions, so a cell link finds the
            // same account and transactions that were summed here.
            var chartOfAccounts = ChartOfAccountsModel.GetModel(this, true, default(Manager.Model.Enums.AccountingBasis));
            foreach (var part in chartOfAccounts.BalanceSheet)
            {
                var group = new GroupRow { Name = part.Name };
                foreach (var account in part.GetAllAccounts())
                {
                    // Adds up BaseAmount over the account's opening-balance transactions only.
                    var openingBalance = account.Transactions.Where(x => x.IsOpeningBalance).Sum(x => x.BaseAmount);

                    if (account.Key == Manager.Model.ChartOfAccounts.Suspense && openingBalance == 0)
                        continue;

                    if (account.Key == Manager.Model.ChartOfAccounts.StartingBalanceEquity && openingBalance == 0)
                        continue;

                    // The sign picks the column. 250 gives debit 250 with credit empty, and -80
                    // gives credit 80 with debit empty. 0 leaves both empty, and the row is still
                    // added.
                    decimal? debit = null, credit = null;
                    if (openingBalance > 0)
                    {
                        debit = openingBalance;
                        credit = null;
                    }
                    if (openingBalance < 0)
                    {
                        debit = null;
                        credit = openingBalance * -1;
                    }
                    var row = new Row { Name = account.Name };
                    // StartingBalanceEquity cells get no handler, so they cannot be opened.
                    row.Cells.Add(new Cell { Value = debit, HttpHandler = account.Key == Manager.Model.ChartOfAccounts.StartingBalanceEquity ? null : new StartingBalanceTransactions { FileID = this.FileID, Account = account.Key } });
                    row.Cells.Add(new Cell { Value = credit, HttpHandler = account.Key == Manager.Model.ChartOfAccounts.StartingBalanceEquity ? null : new StartingBalanceTransactions { FileID = this.FileID, Account = account.Key } });

                    group.Rows.Add(row);
                }

                startingBalances.Rows.Add(group);
            }

            return startingBalances;
        }
    }
    sealed class StartingBalanceTransactions : TransactionViewer
    {
        public System.Guid Account;

        protected override string GetTitle() => Strings.StartingBalances;
        /// <summary>
        /// Searches every balance sheet part for the account and returns null if it is missing.
        /// Zero-amount opening transactions are dropped, which does not change the sum shown in the
        /// report.
        /// </summary>
        protected override Manager.Query.Transaction[] GetTransactions()
        {
            var account = ChartOfAccountsModel.GetModel(this, true, default(Manager.Model.Enums.AccountingBasis)).BalanceSheet.SelectMany(x => x.GetAllAccounts()).SingleOrDefault(x => x.Key == this.Account);
            if (account == null)
                return null;

            return account.Transactions.Where(x => x.IsOpeningBalance).Where(x => x.BaseAmount != 0).ToArray();
        }
    }
}
