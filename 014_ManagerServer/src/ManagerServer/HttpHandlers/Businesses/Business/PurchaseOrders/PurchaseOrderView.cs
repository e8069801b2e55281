using System.Linq;
using System.Net;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseOrders
{
    /// <summary>A purchase order as its supplier reads it: date, reference, the lines ordered and their total.</summary>
    internal sealed class PurchaseOrderView : Template
    {
        internal override string GetTitle() => Strings.PurchaseOrder;

        protected override void InnerGet()
        {
            var objects = Objects.Get(FileID.Value);
            if (objects.SingleOrDefault<PurchaseOrder>(Key) is not PurchaseOrder order)
                return;
            var lines = order.Lines ?? new TransactionLine[0];
            using (Div(style: "background: #fff; padding: 20px; display: inline-block; min-width: 600px"))
            {
                foreach (var (label, text) in new[] { (Strings.Date, order.Date.ToLocalShortDisplayString()), (Strings.Reference, order.Reference), (Strings.Supplier, objects.SingleOrDefault<Supplier>(order.Supplier)?.Name), (Strings.Description, order.Description) })
                    using (Div())
                        Write("<b>" + WebUtility.HtmlEncode(label) + "</b> " + WebUtility.HtmlEncode(text ?? ""));
                using (Table(style: "margin-top: 10px; width: 100%"))
                {
                    using (Tr())
                        foreach (var heading in new[] { Strings.Description, Strings.Qty, Strings.Amount })
                            using (Th(style: "padding: 4px; text-align: left"))
                                Write(heading);
                    foreach (var line in lines)
                        using (Tr())
                            foreach (var text in new[] { line.Description ?? objects.SingleOrDefault(line.Item ?? System.Guid.Empty)?.ToString(), line.Qty?.ToNumberString(), GeneralLedger.LineTotal(line).ToNumberString() })
                                using (Td(style: "padding: 4px"))
                                    Write(WebUtility.HtmlEncode(text ?? ""));
                    using (Tr(style: "font-weight: bold"))
                    {
                        using (Td(colspan: 2)) Write(Strings.Total);
                        using (Td(style: "padding: 4px")) Write(lines.Sum(GeneralLedger.LineTotal).ToNumberString());
                    }
                }
            }
        }
    }

    /// <summary>What of an item a purchase order still has to receive: the quantity ordered and each goods receipt's.</summary>
    internal sealed class PurchaseOrderQtyToReceiveTransactions : Table
    {
        public System.Guid InventoryItem;
        public System.Guid PurchaseOrder;

        protected override string GetTitle() => Objects.Get(FileID.Value).SingleOrDefault(InventoryItem)?.ToString();

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Date, Type = typeof(System.DateTime) },
            new Column { Name = Strings.Transaction },
            new Column { Name = Strings.Description },
            new Column { Name = Strings.QtyToReceive, Type = typeof(decimal), Sum = true, Balance = true, IsBold = true },
        };

        protected override System.Collections.Generic.IEnumerable<Row> GetRows()
        {
            var database = Manager.ApplicationData.Get(FileID);
            return database.OfType<PurchaseOrder>().Where(x => x.Key == PurchaseOrder).SelectMany(x => x.GetGeneralLedgerTransactions(database))
                .Concat(database.OfType<GoodsReceipt>().Where(x => x.PurchaseOrder == PurchaseOrder).SelectMany(x => x.GetGeneralLedgerTransactions(database)))
                .Where(x => x.InventoryItem.Key == InventoryItem).OrderByDescending(x => x.Date)
                .Select(x => new Row
                {
                    Edit = x.Transaction is GoodsReceipt ? new GoodsReceipts.GoodsReceiptForm { FileID = FileID, Key = x.Transaction.Key, Referrer = ToReferrer() } : new PurchaseOrderForm { FileID = FileID, Key = x.Transaction.Key, Referrer = ToReferrer() },
                    Cells = new[] { new Cell { Value = x.Date }, new Cell { Value = Strings.GetPropertyValue(x.Transaction.GetType().Name) }, new Cell { Value = x.Description }, new Cell { Value = x.Qty } },
                });
        }
    }
}
