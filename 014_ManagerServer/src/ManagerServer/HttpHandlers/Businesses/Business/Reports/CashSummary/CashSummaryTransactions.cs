/*
 * Lists the cash transactions of one general ledger account dated from From to To, both ends
 * included, newest first, for the transaction viewer.
 */
using System;

using System.Linq;
using Manager.Query;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashSummary
{
    sealed class CashSummaryTransactions : TransactionViewer
    {
        #region Public fields

        public DateTime From;

        public DateTime To;

        public Guid Account;

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns null when no account with transactions has the key Account. Opening balances and
        /// non-cash entries are left out, and for retained earnings only entries posted to that
        /// account itself are kept.
        /// </summary>
        protected override Transaction[] GetTransactions()
        {
            var account = GeneralLedgerAccounts2.GetAccountsWithTransactions(Objects, FileID.Value, Manager.Model.Enums.AccountingBasis.Accrual).SingleOrDefault(x => x.Key == Account);

            if (account == null)
                return null;

            var transactions = account.Transactions.Where(x => x.Date >= From && x.Date <= To).Where(x => x.IsCashTransaction && !x.IsOpeningBalance);

            if (Account == ChartOfAccounts.RetainedEarnings)
                transactions = transactions.Where(x => x.Account == ChartOfAccounts.RetainedEarnings).ToArray();

            return transactions.OrderByDescending(x => x.Date).ToArray();
        }

        #endregion
    }
}
