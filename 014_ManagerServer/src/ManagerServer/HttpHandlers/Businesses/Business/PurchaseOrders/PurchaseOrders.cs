using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseOrders
{
    /// <summary>The purchase orders of the business, newest first (an order posts nothing to the ledger).</summary>
    public sealed class PurchaseOrders : Table
    {
        protected override string GetTitle() => Strings.PurchaseOrders;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewPurchaseOrder, HttpHandler = new PurchaseOrderForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Reference },
            new Column { Name = Strings.Supplier },
            new Column { Name = Strings.Description },
            new Column { Name = Strings.Amount, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var suppliers = objects.OfType<Supplier>().Where(o => !o.IsFormDefault()).ToDictionary(x => x.Key, x => x.Name);
            var referrer = ToReferrer();
            return objects.OfType<PurchaseOrder>().Where(o => !o.IsFormDefault()).OrderByDescending(x => x.Date).ThenByDescending(x => x.Reference).Select(x => new Row
            {
                Edit = new PurchaseOrderForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                Cells = new[]
                {
                    new Cell { Value = x.Date },
                    new Cell { Value = x.Reference },
                    new Cell { Value = x.Supplier != null && suppliers.TryGetValue(x.Supplier.Value, out var name) ? name : null },
                    new Cell { Value = x.Description },
                    new Cell { Value = (x.Lines ?? new TransactionLine[0]).Sum(GeneralLedger.LineTotal) },
                },
            }).ToArray();
        }
    }
}
