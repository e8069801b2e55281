using System;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.Extensions
{
    /// <summary>A closing balance of a bank statement, set against the account's cleared balance in the books at that date.</summary>
    public sealed class BankReconciliationItem
    {
        public Guid BankAccountID;
        public DateTime ClosingBalanceDate;
        public decimal ClosingBalance;
        public decimal ClearedBalance;

        public decimal Difference => ClosingBalance - ClearedBalance;

        public bool IsReconciled => Difference == 0;
    }

    public static class BankReconciliations
    {
        /// <summary>
        /// One item for each closing balance entered for a bank account. The cleared balance is the
        /// starting balance with the receipts, payments and transfers cleared (on their clear date, else their
        /// date) on or before the statement date; pending ones are left out.
        /// </summary>
        public static BankReconciliationItem[] GetBankReconciliationItems(this HttpHandler httpHandler)
        {
            var objects = httpHandler.Objects.Get(httpHandler.FileID.Value);
            var bankAccounts = objects.OfType<BankAccount>().ToDictionary(x => x.Key);
            // What the bank has cleared: starting balances, receipts, payments and transfers marked cleared.
            var cleared = Manager.Query.BankTransactions.GetBankTransactions(httpHandler.Objects, httpHandler.FileID.Value).Where(x => x.Status == BankClearStatus.Cleared).ToArray();
            return objects.OfType<AccountReconciliationBalance>().Where(x => bankAccounts.ContainsKey(x.Account)).Select(x => new BankReconciliationItem
            {
                BankAccountID = x.Account,
                ClosingBalanceDate = x.Date,
                ClosingBalance = x.ClosingBalance,
                ClearedBalance = cleared.Where(y => y.Account == x.Account && (y.ClearDate ?? y.Date) <= x.Date).Sum(y => y.Amount),
            }).ToArray();
        }
    }
}
