using HttpFramework;
using Manager.Model.Enums;
using Manager.Query;
using System.Linq;

namespace ManagerServer.Extensions
{
    // The ledger's postings as the reports read them, each under its ledger account (a member's apart, as Member)
    // (the fuller Transactions.cs stays out of the build).
    public static class Transactions
    {
        internal static Transaction[] GetTransactions(this HttpHandler httpHandler, AccountingBasis accountingBasis) =>
            GeneralLedgerAccounts2.GetAccountsWithTransactions(httpHandler.Objects, httpHandler.FileID.Value, accountingBasis).SelectMany(x => x.Transactions, (a, t) => { t.Account = a.Key; return t; }).ToArray();
    }
}
