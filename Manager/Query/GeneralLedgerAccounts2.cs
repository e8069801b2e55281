using System;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query.GeneralLedger;

namespace Manager.Query
{
    /// <summary>One posting as the reports read it: its amount in the base currency, and whether it moved
    /// cash (a receipt or payment) or opened the books (a starting balance).</summary>
    public sealed class Transaction
    {
        public Guid Source;
        public TransactionType TransactionType;
        public DateTime Date;
        public Guid Account;
        public Guid? Subaccount;
        public string Description;
        public decimal BaseAmount;
        public bool IsCashTransaction;
        public bool IsOpeningBalance;
    }

    /// <summary>The ledger's accounts, each with the postings made to it.</summary>
    public static class GeneralLedgerAccounts2
    {
        public sealed class Account
        {
            public Guid Key;
            public string Name;
            public string Code;
            public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;
            public Transaction[] Transactions;
        }

        /// <summary>The accounts with postings. On the cash basis the postings of invoices (not cash) are left out.</summary>
        public static Account[] GetAccountsWithTransactions(ObjectStore objects, Guid fileId, AccountingBasis basis)
        {
            var all = objects.Get(fileId).ToArray();
            var codes = all.OfType<BalanceSheetAccount>().Select(x => (x.Key, x.Code)).Concat(all.OfType<ProfitAndLossStatementAccount>().Select(x => (x.Key, x.Code))).ToDictionary(x => x.Key, x => x.Code);
            var transactions = GeneralLedger.GeneralLedger.GetTransactions(all).Select(x => new Transaction
            {
                Source = x.Source,
                TransactionType = x.TransactionType,
                Date = x.Date,
                Account = x.Account,
                Subaccount = x.Subaccount,
                Description = x.Description,
                BaseAmount = x.Amount,
                IsCashTransaction = x.TransactionType is TransactionType.BankReceipt or TransactionType.BankPayment or TransactionType.CashReceipt or TransactionType.CashPayment,
                IsOpeningBalance = x.TransactionType == TransactionType.StartingBalance,
            }).Where(x => basis == AccountingBasis.Accrual || x.IsCashTransaction || x.IsOpeningBalance).ToLookup(x => x.Account);
            return GeneralLedger.GeneralLedger.GetAccounts(all).Where(x => transactions.Contains(x.Key)).Select(x => new Account
            {
                Key = x.Key,
                Name = x.Name,
                Code = codes.TryGetValue(x.Key, out var code) ? code : null,
                Transactions = transactions[x.Key].ToArray(),
            }).ToArray();
        }
    }
}
