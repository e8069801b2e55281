using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankReconciliation
{
    /// <summary>
    /// One bank reconciliation: the statement's closing balance against the cleared balance in the
    /// books, then the account's receipts and payments up to the statement date with their status.
    /// </summary>
    internal sealed class BankReconciliationTransactions : Table
    {
        public Guid BankReconciliationStatement;

        BankReconciliationStatement Statement => Objects.Get(FileID.Value).OfType<BankReconciliationStatement>().Single(x => x.Key == BankReconciliationStatement);

        protected override string GetTitle() => Strings.BankReconciliation;

        protected override bool Searchable() => false;

        protected override void PreGet()
        {
            var statement = Statement;
            var item = this.GetBankReconciliationItems().FirstOrDefault(x => x.BankAccountID == statement.BankAccount && x.ClosingBalanceDate == statement.Date);
            using (Div(style: "margin-bottom: 10px"))
            {
                if (item == null)
                {
                    Write(new SpanLabel { Text = Strings.NotReconciled, Style = SpanLabelStyle.Danger }.ToHtml());
                    return;
                }
                Write(new SpanLabel { Text = item.IsReconciled ? Strings.Reconciled : Strings.NotReconciled, Style = item.IsReconciled ? SpanLabelStyle.Success : SpanLabelStyle.Danger }.ToHtml());
                using (Span(style: "margin-left: 10px"))
                    Write(Strings.Difference + ": " + item.Difference.ToNumberString());
            }
        }

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(DateTime) },
            new Column { Name = Strings.Description },
            new Column { Name = Strings.Status },
            new Column { Name = Strings.Amount, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var statement = Statement;
            var objects = Objects.Get(FileID.Value);
            var rows = new List<(DateTime Date, string Description, BankClearStatus Status, decimal Amount)>();
            rows.AddRange(objects.OfType<BankReceipt>().Where(x => x.BankAccount == statement.BankAccount && x.Date <= statement.Date)
                .Select(x => (x.Date, x.Description ?? x.Payer, x.BankClearStatus, (x.Lines ?? new TransactionLine[0]).Sum(y => y.Amount))));
            rows.AddRange(objects.OfType<BankPayment>().Where(x => x.BankAccount == statement.BankAccount && x.Date <= statement.Date)
                .Select(x => (x.Date, x.Description ?? x.Payee, x.BankClearStatus, -(x.Lines ?? new TransactionLine[0]).Sum(y => y.Amount))));
            return rows.OrderBy(x => x.Date).Select(x => new Row
            {
                Cells = new[]
                {
                    new Cell { Value = x.Date },
                    new Cell { Value = x.Description },
                    new Cell { Value = new SpanLabel { Text = x.Status == BankClearStatus.Cleared ? Strings.Cleared : Strings.Pending, Style = x.Status == BankClearStatus.Cleared ? SpanLabelStyle.Success : SpanLabelStyle.Warning } },
                    new Cell { Value = x.Amount },
                },
            }).ToArray();
        }
    }
}
