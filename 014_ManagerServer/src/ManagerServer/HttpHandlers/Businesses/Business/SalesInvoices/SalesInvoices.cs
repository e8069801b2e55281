using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
    /// <summary>The sales invoices of the business, newest first, with the balance each still has due.</summary>
    public sealed class SalesInvoices : Table
    {
        protected override string GetTitle() => Strings.SalesInvoices;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewSalesInvoice, HttpHandler = new SalesInvoiceForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Reference },
            new Column { Name = Strings.Customer },
            new Column { Name = Strings.Total, Type = typeof(decimal), Sum = true },
            new Column { Name = Strings.BalanceDue, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var customers = objects.OfType<Customer>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key, x => x.Name);
            var referrer = ToReferrer();
            // The total and what is still due of each, as the general ledger posts them.
            var ledger = this.GetSalesInvoices(null).ToDictionary(x => x.Key);
            return objects.OfType<SalesInvoice>().Where(o => !o.IsFormDefault()).OrderByDescending(x => x.IssueDate).ThenByDescending(x => x.Reference).Select(x => new Row
            {
                Edit = new SalesInvoiceForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                View = new SalesInvoiceView { FileID = System.Text.Encoding.UTF8.GetBytes(FileID.Value.ToString("N")), Key = x.Key },
                Cells = new[]
                {
                    new Cell { Value = x.IssueDate },
                    new Cell { Value = x.Reference },
                    new Cell { Value = x.To != null && customers.TryGetValue(x.To.Value, out var name) ? name : null },
                    new Cell { Value = ledger.TryGetValue(x.Key, out var i) ? i.TotalAmount : 0m },
                    new Cell { Value = i?.BalanceDue ?? 0m },
                },
            }).ToArray();
        }
    }
}
