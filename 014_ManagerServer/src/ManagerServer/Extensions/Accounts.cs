using System;
using System.Linq;
using HttpFramework;
using Manager.Model;
using Manager.Model.Enums;

namespace ManagerServer.Extensions
{
    /// <summary>The accounts a bank transaction's line may be coded to, as the uncategorized receipts and payments offer
    /// them: the ledger's, and the customers, suppliers, employees and members the ledger posts a line naming them to
    /// (their receivable, payable, clearing and capital accounts).</summary>
    internal static class Accounts
    {
        internal sealed class Account
        {
            public Guid Key;
            public string Name;
            public ChartOfAccountsCategory Category;
        }

        internal static Account[] GetAccounts(this HttpHandler httpHandler)
        {
            var objects = httpHandler.Objects.Get(httpHandler.FileID.Value);
            return Manager.Query.GeneralLedgerAccounts2.GetAccounts(httpHandler.Objects, httpHandler.FileID.Value).Select(x => new Account { Key = x.Key, Name = x.Name, Category = x.Category })
                .Concat(objects.OfType<Customer>().Select(x => new Account { Key = x.Key, Name = x.Name, Category = ChartOfAccountsCategory.Assets }))
                .Concat(objects.OfType<Supplier>().Select(x => new Account { Key = x.Key, Name = x.Name, Category = ChartOfAccountsCategory.Liabilities }))
                .Concat(objects.OfType<Employee>().Select(x => new Account { Key = x.Key, Name = x.Name, Category = ChartOfAccountsCategory.Liabilities }))
                .Concat(objects.OfType<CapitalAccount>().Select(x => new Account { Key = x.Key, Name = x.Name, Category = ChartOfAccountsCategory.CapitalAccounts }))
                .ToArray();
        }
    }
}
