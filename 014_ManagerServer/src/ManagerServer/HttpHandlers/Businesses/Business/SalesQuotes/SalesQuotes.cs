using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
    /// <summary>The sales quotes of the business, newest first (a quote posts nothing to the ledger).</summary>
    public sealed class SalesQuotes : Table
    {
        protected override string GetTitle() => Strings.SalesQuotes;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewSalesQuote, HttpHandler = new SalesQuoteForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Reference },
            new Column { Name = Strings.Customer },
            new Column { Name = Strings.Description },
            new Column { Name = Strings.Amount, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var customers = objects.OfType<Customer>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key, x => x.Name);
            var referrer = ToReferrer();
            return objects.OfType<SalesQuote>().Where(o => !o.IsFormDefault()).OrderByDescending(x => x.IssueDate).ThenByDescending(x => x.Reference).Select(x => new Row
            {
                Edit = new SalesQuoteForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                Cells = new[]
                {
                    new Cell { Value = x.IssueDate },
                    new Cell { Value = x.Reference },
                    new Cell { Value = x.Customer != null && customers.TryGetValue(x.Customer.Value, out var name) ? name : null },
                    new Cell { Value = x.QuoteSummary },
                    new Cell { Value = (x.Lines ?? new TransactionLine[0]).Sum(GeneralLedger.LineTotal) },
                },
            }).ToArray();
        }
    }
}
