/*
 * Builds the opening-balances report, a two-column debit/credit table of asset, liability and
 * capital accounts grouped by category. Each amount is the sum of the cash-basis transactions
 * flagged as opening balances for that account. Every figure cell links to
 * OpeningBalanceTransactions, which lists those same transactions for one account, so a drill-down
 * repeats the filter used to compute the figure.
 */
using System;
using System.Linq;
using Manager.Extensions;
using Manager.Model;
using Manager.Reports;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.Reports.OpeningBalances;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Suspense;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.OpeningBalances
{
    sealed class OpeningBalances : Report
    {
        public override string Name { get { return Globalization.Strings.OpeningBalances; } }

        public override ViewModel GetViewModel()
        {
            // This date only feeds the subtitle; transactions are selected by their
            // opening-balance flag, not by date.
            var date = this.GetOpeningBalancesDate();

            var model = new ViewModel
            {
                Title = Globalization.Strings.OpeningBalances,
                Subtitle = String.Format(Globalization.Strings.As_at_XXX, date.ToLocalShortDisplayString()),
                ShowZeroes = true,
                Columns =
                {
                    new Column { Name = Globalization.Strings.Debit, IsBold = true, Total = true, ShowZero = true, NumberStyle = NumberStyle.Currency, },
                    new Column { Name = Globalization.Strings.Credit, IsBold = true, Total = true, ShowZero = true, NumberStyle = NumberStyle.Currency, },
                },
            };
            
            // Keeps only balance-sheet categories, keyed by account Key so each summed transaction
            // group below can be matched to its account.
            var accounts = this.GetAccounts()
                .Where(x => x.Category == ChartOfAccountsCategory.Asset || x.Category == ChartOfAccountsCategory.Liability || x.Category == ChartOfAccountsCategory.Capital)
                .ToDictionary(x => x.Key);

            // Sums BaseAmount per account; a positive sum is a debit and a negative sum a credit.
            // Accounts with no such transaction get no entry at all.
            var openingBalances = this.GetTransactions(AccountingBasis.Cash)
                .Where(x => x.IsOpeningBalance)
                .GroupBy(x => x.Account)
                .ToDictionary(x => x.Key, x => x.Sum(y => y.BaseAmount));

            // Categories are ordered by enum value, not by display name.
            foreach (var category in accounts.GroupBy(x => x.Value.Category).OrderBy(x => x.Key))
            {
                var group = new GroupRow { Name = category.Key.ToDisplayString() };

                foreach (var account in category.OrderBy(x => x.Value.NameWithCode))
                {
                    var row = new Row
                    {
                        Name = account.Value.NameWithCode
                    };

                    // Accounts without any opening-balance transaction are left out, even though
                    // their row object was already built. A category whose accounts are all
                    // skipped still adds an empty group.
                    if (!openingBalances.ContainsKey(account.Key))
                        continue;

                    var amount = openingBalances[account.Key];

                    // A Suspense total of exactly zero is hidden, while a zero total on any other
                    // account still shows.
                    if (account.Key == ChartOfAccounts.Suspense && amount == 0)
                        continue;
                    
                    decimal? debit = null, credit = null;

                    // Picks where a zero total appears: with a total of 0, an asset shows debit 0,
                    // and a liability or capital account shows credit 0. The other column stays
                    // blank.
                    if (category.Key == ChartOfAccountsCategory.Asset) debit = 0;
                    else if (category.Key == ChartOfAccountsCategory.Liability) credit = 0;
                    else if (category.Key == ChartOfAccountsCategory.Capital) credit = 0;

                    // A non-zero sum overrides that default by its sign: 150 gives debit 150 and a
                    // blank credit, and -200 gives a blank debit and credit 200.
                    if (amount > 0) { debit = amount; credit = null; }
                    else if (amount < 0) { debit = null; credit = amount * -1; }

                    // Both cells open the same drill-down for this account, with Parentheses =
                    // true passed to the transaction viewer.
                    row.Cells.Add(new Cell { Value = debit, HttpHandler = new OpeningBalanceTransactions { FileID = FileID, Account = account.Key, Parentheses = true } });
                    row.Cells.Add(new Cell { Value = credit, HttpHandler = new OpeningBalanceTransactions { FileID = FileID, Account = account.Key, Parentheses = true } });

                    group.Rows.Add(row);
                }

                model.Rows.Add(group);
            }

            return model;
        }
    }

    /// <summary>
    /// Drill-down list of one account's opening-balance transactions, opened from the report's
    /// cells.
    /// </summary>
    sealed class OpeningBalanceTransactions : TransactionViewer
    {
        // properties injected by request
        public Guid Account;

        protected override string GetTitle()
        {
            return Globalization.Strings.OpeningBalanceTransactions;
        }

        /// <summary>
        /// Uses the same filter as the report's totals, narrowed to the Account injected from the
        /// request, so the listed amounts add up to the figure in the clicked cell.
        /// </summary>
        protected override Manager.Extensions.Transaction[] GetTransactions()
        {
            return this.GetTransactions(AccountingBasis.Cash)
                .Where(x => x.IsOpeningBalance && x.Account == Account)
                .ToArray();
        }
    }
}
