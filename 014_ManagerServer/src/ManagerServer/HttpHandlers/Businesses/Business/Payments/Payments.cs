using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Payments
{
    /// <summary>The payments out of the business's bank accounts, newest first.</summary>
    public sealed class Payments : Table
    {
        protected override string GetTitle() => Strings.Payments;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewPayment, HttpHandler = new PaymentForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Reference },
            new Column { Name = Strings.BankAccount },
            new Column { Name = Strings.Payee },
            new Column { Name = Strings.Amount, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var accounts = objects.OfType<BankAccount>().ToDictionary(x => x.Key, x => x.Name);
            var referrer = ToReferrer();
            return objects.OfType<BankPayment>().OrderByDescending(x => x.Date).Select(x => new Row
            {
                Edit = new PaymentForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                Cells = new[]
                {
                    new Cell { Value = x.Date },
                    new Cell { Value = x.Reference },
                    new Cell { Value = x.BankAccount != null && accounts.TryGetValue(x.BankAccount.Value, out var name) ? name : null },
                    new Cell { Value = x.Payee },
                    new Cell { Value = (x.Lines ?? new TransactionLine[0]).Sum(y => y.Amount) },
                },
            }).ToArray();
        }
    }
}
