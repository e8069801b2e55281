using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model.Enums;
using Manager.Query;
using Manager.Query.GeneralLedger;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// The chart of accounts of a business as the reports walk it: the balance sheet's groups (assets,
    /// liabilities, equity) and the profit and loss statement's (income, expenses), each account with
    /// its postings (on the basis asked for) when transactions are wanted.
    /// </summary>
    public sealed class ChartOfAccountsModel
    {
        public sealed class Account
        {
            public Guid Key;
            public string Name;
            public Transaction[] Transactions = new Transaction[0];
        }

        public sealed class Group
        {
            public Guid Key;
            public string Name;
            public Group Parent;
            /// <summary>A line that sums the groups above it and holds no accounts (the built model has none).</summary>
            public bool IsSubtotal;
            public List<Group> Groups = new List<Group>();
            public List<Account> Accounts = new List<Account>();

            public Account[] GetAllAccounts() => Accounts.Concat(Groups.SelectMany(x => x.GetAllAccounts())).ToArray();

            public Group[] GetAllGroups() => Groups.SelectMany(x => new[] { x }.Concat(x.GetAllGroups())).ToArray();

            public string GetNameWithPath() => Parent == null ? Name : Parent.GetNameWithPath() + " » " + Name;
        }

        public Group[] BalanceSheet;
        public Group[] ProfitAndLossStatement;

        public static ChartOfAccountsModel GetModel(HttpHandler httpHandler, bool transactions = false, AccountingBasis basis = AccountingBasis.Accrual)
        {
            var fileId = httpHandler.FileID.Value;
            var postings = transactions
                ? GeneralLedgerAccounts2.GetAccountsWithTransactions(httpHandler.Objects, fileId, basis).ToDictionary(x => x.Key, x => x.Transactions)
                : new Dictionary<Guid, Transaction[]>();
            var accounts = GeneralLedger.GetAccounts(httpHandler.Objects, fileId);
            Group[] Groups(params ChartOfAccountsCategory[] categories) => categories.Select(c => new Group
            {
                Key = GeneralLedger.Group(c),
                Name = c.ToString(),
                Accounts = accounts.Where(x => x.Category == c).Select(x => new Account { Key = x.Key, Name = x.Name, Transactions = postings.TryGetValue(x.Key, out var t) ? t : new Transaction[0] }).ToList(),
            }).ToArray();
            return new ChartOfAccountsModel
            {
                BalanceSheet = Groups(ChartOfAccountsCategory.Assets, ChartOfAccountsCategory.Liabilities, ChartOfAccountsCategory.Equity),
                ProfitAndLossStatement = Groups(ChartOfAccountsCategory.Income, ChartOfAccountsCategory.Expenses),
            };
        }
    }
}
