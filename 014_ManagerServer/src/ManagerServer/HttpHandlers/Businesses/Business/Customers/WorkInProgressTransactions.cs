/*
 * Lists one customer's Work in Progress postings as a table, newest first. GetRows fetches every
 * transaction for the business through GetTransactions with the default AccountingBasis. It keeps
 * those on the WorkInProgress account whose Customer equals CustomerID, sorts them by date
 * descending and turns each into a four-cell row with an edit link. CustomerID, Currency and
 * FileID must be set before rows are built.
 */
using Manager.Extensions;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
    sealed class WorkInProgressTransactions : Table
    {
        protected override string GetTitle()
        {
            return Strings.Transactions;
        }

        protected override Column[] GetColumns()
        {
            return new[]
            {
                new Column { Name = Strings.Date, Size = 1 },
                new Column { Name = Strings.Type, Size = 1 },
                new Column { Name = Strings.Description, ColumnAlign = TextAlign.Left, TextAlign = TextAlign.Left },
                new Column { Name = Strings.Amount, Size = 100, IsBold = true, TextAlign = TextAlign.Right },
            };
        }

        public Guid CustomerID;

        public Guid? Currency;

        protected override Row[] GetRows()
        {
            // Computed once and reused in every row's edit URL.
            Guid referrer = ToReferrer();
            var items = ManagerServer.Extensions.Transactions.GetTransactions(this, default(AccountingBasis)).Where(x => x.Account == ChartOfAccounts.WorkInProgress && x.Customer == CustomerID).OrderByDescending(x => x.Date).ToArray();
            var rows = new Row[items.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                var o = items[i];
                rows[i] = new Row();
                // FileID.Value throws if FileID is null, so this handler needs a file context.
                rows[i].Edit = o.GetUrl(FileID.Value, referrer);
                rows[i].Cells = new[]
                {
                    new Cell { Text = o.Date.ToLocalShortDisplayString() },
                    new Cell { Text = o.GetTypeDisplayName() },
                    new Cell { Text = o.Description },
                    new Cell { Text = o.AccountAmount.ToLocalString(Currency) },
                };
            }
            return rows;
        }
    }
}
