using System;
using System.Linq;
using HttpFramework;
using Manager.Model.Enums;

namespace ManagerServer.Extensions
{
    /// <summary>The ledger's accounts as the uncategorized receipts and payments offer them: key, name and category.</summary>
    internal static class Accounts
    {
        internal sealed class Account
        {
            public Guid Key;
            public string Name;
            public ChartOfAccountsCategory Category;
        }

        internal static Account[] GetAccounts(this HttpHandler httpHandler) =>
            Manager.Query.GeneralLedgerAccounts2.GetAccounts(httpHandler.Objects, httpHandler.FileID.Value).Select(x => new Account { Key = x.Key, Name = x.Name, Category = x.Category }).ToArray();
    }
}
