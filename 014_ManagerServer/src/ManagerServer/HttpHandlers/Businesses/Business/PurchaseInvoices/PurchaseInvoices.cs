using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices
{
    /// <summary>The purchase invoices of the business, newest first, with the balance each still has due.</summary>
    public sealed class PurchaseInvoices : Table
    {
        protected override string GetTitle() => Strings.PurchaseInvoices;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewPurchaseInvoice, HttpHandler = new PurchaseInvoiceForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Reference },
            new Column { Name = Strings.Supplier },
            new Column { Name = Strings.Total, Type = typeof(decimal), Sum = true },
            new Column { Name = Strings.BalanceDue, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var suppliers = objects.OfType<Supplier>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key, x => x.Name);
            var referrer = ToReferrer();
            // The total and what is still owed on each, as the general ledger posts them.
            var ledger = this.GetPurchaseInvoices(null).ToDictionary(x => x.Key);
            return objects.OfType<PurchaseInvoice>().Where(o => !o.IsFormDefault()).OrderByDescending(x => x.IssueDate).ThenByDescending(x => x.Reference).Select(x => new Row
            {
                Edit = new PurchaseInvoiceForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                
                Cells = new[]
                {
                    new Cell { Value = x.IssueDate },
                    new Cell { Value = x.Reference },
                    new Cell { Value = x.From != null && suppliers.TryGetValue(x.From.Value, out var name) ? name : null },
                    new Cell { Value = ledger.TryGetValue(x.Key, out var i) ? i.TotalAmount : 0m },
                    new Cell { Value = i?.BalanceDue ?? 0m },
                },
            }).ToArray();
        }
    }
}
