/*
 * Lists the inventory items still to be received on one purchase order, and turns the rows a user
 * selects into a prefilled goods receipt form. InnerGet3 gathers the supplier-side general ledger
 * transactions of the purchase order and of every goods receipt that points to it, then sums their
 * quantities per item. The column getters turn those rows into cells. GetBase64 packs each row's
 * item key and quantity as a protobuf payload. OnBatchOperation unpacks those payloads into the
 * lines of a new receipt.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.HttpHandlers.Businesses.Business.GoodsReceipts;
using NakedObjects;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseOrders;

[ProtoContract]
internal sealed class PurchaseOrderQtyToReceive : NakedTable34<Tuple<InventoryItem, decimal>>
{
    [ProtoMember(1)]
    public Guid PurchaseOrder;

    internal override string GetTitle() => $"{Strings.PurchaseOrder} {ApplicationData.Get(FileID)?.SingleOrDefault<Manager.Model.PurchaseOrder>(PurchaseOrder)?.GetCodeAndName()} — {Strings.QtyToReceive}";

    protected override void InnerGet3()
    {
        var database = ApplicationData.Get(FileID);
        var generalLedgerTransactions = database.OfType<Manager.Model.PurchaseOrder>().Where(x => x.Key == PurchaseOrder).SelectMany(x => x.GetGeneralLedgerTransactions(database)).Where(x => x.Supplier != null).ToList();
        generalLedgerTransactions.AddRange(database.OfType<GoodsReceipt>()
            .Where(x => x.PurchaseOrder is not null && x.PurchaseOrder.GetValueOrDefault() == PurchaseOrder)
            .SelectMany(x => x.GetGeneralLedgerTransactions(database)).Where(x => x.Supplier != null));
        // Transactions with no quantity or no item are dropped, and the rest are summed per item,
        // so transactions of 10 and -4 for item A give one row (A, 6). Rows are ordered largest
        // quantity first.
        Rows = generalLedgerTransactions.Where(x => x.Qty is not null && x.InventoryItem is not null).GroupBy(x => x.InventoryItem).Select(x => new
        { InventoryItem = x.Key, Qty = x.Sum(y => y.Qty.GetValueOrDefault()) }).OrderByDescending(x => x.Qty).Select(x => new Tuple<InventoryItem, decimal>(x.InventoryItem, x.Qty)).ToArray()!;
        Columns = GetColumns();
        BatchOperation = new()
        {
            Button = Strings.NewGoodsReceipt,
        };
        base.InnerGet3();
    }

    public byte[][] GetBase64(Tuple<InventoryItem, decimal>[] rows)
    {
        var qtyToReceive = new List<byte[]>();

        foreach (var row in rows)
        {
            // A row with zero or negative quantity gets a null entry, so the result keeps one slot
            // per row. Only rows with a positive quantity can produce a receipt line.
            if (row.Item2 <= decimal.Zero)
                qtyToReceive.Add(null!);
            else
            {
                using var stream = new MemoryStream();
                // The payload is a protobuf Guid/decimal tuple holding the item key and quantity,
                // which OnBatchOperation reads back in the same shape.
                Serializer.Serialize(stream, new Tuple<Guid, decimal>(row.Item1.Key, row.Item2));
                qtyToReceive.Add(stream.ToArray());
            }
        }

        return qtyToReceive.ToArray();
    }

    [NakedTable18.Default]
    [NakedTable18.Guid("e2c862b1-e575-4127-88e7-15484f3ff819")]
    public string[] GetInventoryItem(Tuple<InventoryItem, decimal>[] rows) => rows.Select(x => x.Item1.NameWithCode).ToArray();

    [NakedTable18.Default]
    [NakedTable18.Guid("85243525-6029-4dad-ae06-4f919eb94c6f")]
    public Tuple<decimal, HttpFramework.HttpHandler>[] GetQtyToReceive(Tuple<InventoryItem, decimal>[] rows)
    {
        // The referrer is computed once and shared by every cell's handler. Each quantity links to
        // the transactions behind that item for this order.
        var referrer = ToReferrer();
        return rows.Select(x => new Tuple<decimal, HttpFramework.HttpHandler>(x.Item2, new PurchaseOrderQtyToReceiveTransactions
        {
            FileID = FileID,
            InventoryItem = x.Item1.Key,
            PurchaseOrder = PurchaseOrder,
            Referrer = referrer,
        })).ToArray();
    }

    protected override HttpFramework.HttpHandler OnBatchOperation(byte[]?[] items)
    {
        // Deep-cloning the receipt stored in the file gives a template, so setting the supplier,
        // order and lines leaves the stored object unchanged.
        var goodsReceipt = Serializer.DeepClone(ApplicationData.Get(FileID).Single<GoodsReceipt>());
        // The supplier stays null when the purchase order is not found.
        goodsReceipt.Supplier = ApplicationData.Get(FileID).SingleOrDefault<Manager.Model.PurchaseOrder>(PurchaseOrder)?.Supplier;
        goodsReceipt.PurchaseOrder = PurchaseOrder;
        var lines = new List<GoodsReceipt.Line>();

        foreach (var item in items)
        {
            using var stream = new MemoryStream(item!);
            // Each payload decodes to the item key and quantity written by GetBase64 and becomes
            // one receipt line.
            var pair = Serializer.Deserialize<Tuple<Guid, decimal>>(stream);
            lines.Add(new GoodsReceipt.Line { Item = pair.Item1, Qty = pair.Item2 });
        }

        goodsReceipt.Lines = lines.ToArray();
        using var receiptStream = new MemoryStream();
        // The form receives the receipt as protobuf bytes rather than as an object.
        Serializer.Serialize(receiptStream, goodsReceipt);
        return new GoodsReceiptForm
        {
            FileID = FileID,
            Data = receiptStream.ToArray(),
            Referrer = ToReferrer(),
        };
    }
}
