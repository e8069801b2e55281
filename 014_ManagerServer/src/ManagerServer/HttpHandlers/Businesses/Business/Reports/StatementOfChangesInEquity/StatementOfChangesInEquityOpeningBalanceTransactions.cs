/*
 * Lists the accrual-basis transactions of one account that are dated strictly before Date, newest
 * first, to show what makes up an opening balance.
 */
using Manager.Model.Enums;
using Manager.Query;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.StatementOfChangesInEquity
{
    internal sealed class StatementOfChangesInEquityOpeningBalanceTransactions : TransactionViewer
    {
        public DateTime Date;
        public Guid Account;

        protected override bool MultipleByOne()
        {
            return true;
        }

        protected override Transaction[] GetTransactions()
        {
            // SingleOrDefault gives null when no account with transactions has this key, and
            // throws if more than one does.
            var account = GeneralLedgerAccounts2.GetAccountsWithTransactions(Objects, FileID.Value, AccountingBasis.Accrual)
               .SingleOrDefault(x => (x.Key == Account));

            var transactions = Enumerable.Empty<Transaction>();

            // An unknown account yields an empty array rather than an error.
            if (account != null)
            {
                transactions = account.Transactions
                    .Where(x => x.Date < (this.Date))
                    .OrderByDescending(x => x.Date);
            }

            transactions = transactions.OrderByDescending(x => x.Date);

            return transactions.ToArray();
        }
    }
}
