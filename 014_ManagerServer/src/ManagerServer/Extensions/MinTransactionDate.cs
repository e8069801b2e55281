using System;
using System.Linq;
using Manager.Extensions;

namespace ManagerServer.Extensions
{
    internal static class MinTransactionDate
    {
        /// <summary>The first date the books hold: the start date when one is set, else the date of the
        /// earliest transaction, else today.</summary>
        internal static DateTime GetMinTransactionDate(this HttpHandler httpHandler) =>
            httpHandler.GetOpeningBalancesDate()
            ?? Manager.Query.GeneralLedger.GeneralLedger.GetTransactions(httpHandler.Objects, httpHandler.FileID.Value)
                .Where(x => x.TransactionType != TransactionType.StartingBalance).Select(x => (DateTime?)x.Date).Min()
            ?? Manager.DateTimeWithTimeZone.Today;
    }
}
