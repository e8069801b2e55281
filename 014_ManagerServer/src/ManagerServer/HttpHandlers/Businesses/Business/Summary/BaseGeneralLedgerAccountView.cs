using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Summary
{
    /// <summary>
    /// One account of the general ledger (Key: the account, or a sub-account of a control account): its postings, newest
    /// first, with the transaction each comes from and the running balance.
    /// </summary>
    internal abstract class BaseGeneralLedgerAccountView<T> : Table where T : BaseGeneralLedgerAccountView<T>
    {
        Manager.Query.GeneralLedger.GeneralLedgerTransaction[] postings;

        Manager.Query.GeneralLedger.GeneralLedgerTransaction[] Postings => postings ??= new Manager.Query.GeneralLedger.GeneralLedger(FileID)
            .Where(x => x.Account == Key || x.Subaccount == Key).OrderByDescending(x => x.Date).ToArray();

        protected override string GetTitle() =>
            Postings.Select(x => x.Subaccount == Key ? Objects.Get(FileID.Value).SingleOrDefault(Key.Value)?.ToString() : x.GeneralLedgerAccount.GetCodeAndName()).FirstOrDefault() ?? Strings.Transactions;

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(DateTime) },
            new Column { Name = Strings.Transaction },
            new Column { Name = Strings.Description },
            new Column { Name = Strings.Amount, Type = typeof(decimal), Sum = true, Balance = true, IsBold = true },
        };

        protected override IEnumerable<Row> GetRows() => Postings.Select(x => new Row
        {
            Edit = TransactionViewer.GetEditHandler(FileID, x.Transaction),
            View = TransactionViewer.GetViewHandler(FileID, x.Transaction),
            Cells = new[]
            {
                new Cell { Value = x.Date },
                new Cell { Value = x.Transaction?.TransactionName },
                new Cell { Value = x.Description },
                new Cell { Value = x.Subaccount == Key ? x.AccountAmount : x.BaseAmount },
            },
        });
    }
}
