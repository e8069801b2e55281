/*
 * Builds a table of general-ledger entries that change one inventory item's quantity to receive
 * for one supplier. The two protobuf fields pick the item and supplier. The title comes from the
 * supplier record. Rows come from filtering the ledger for the current file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryItems
{

    [ProtoContract]
    sealed class InventoryItemObsoleteQtyToReceiveTransactions : Table
    {

        [ProtoMember(1)]
        public Guid InventoryItem;

        [ProtoMember(2)]
        public Guid Supplier;

        protected override string GetTitle()
        {
            // Null-conditional lookups make the title null when the file's data or the supplier is
            // not found, instead of throwing.
            return ApplicationData.Get(FileID)?.SingleOrDefault<Supplier>(Supplier)?.NameWithCode;
        }

        protected override Column[] GetColumns()
        {
            // Column keys and order match the four cells built in GetRows. The quantity column is
            // marked for summing and a running balance.
            return [
                new Column("date")
                {
                    Name = Strings.Date,
                    Type = typeof(DateTime),
                },
                new Column("transaction")
                {
                    Name = Strings.Transaction,
                },
                new Column("description")
                {
                    Name = Strings.Description,
                },
                new Column("qtyToReceive")
                {
                    Name = Strings.QtyToReceive,
                    Type = typeof(int),
                    IsBold = true,
                    Sum = true,
                    Banner = true,
                    Balance = true,
                }
            ];
        }

        protected override IEnumerable<Row> GetRows()
        {
            // Tax entries, automatic cost-of-goods-sold entries and entries with null or zero Qty
            // are excluded, so every remaining row has a non-zero quantity.
            var data = new GeneralLedger(FileID)!
                .Where(x => !x.IsTaxTransaction
                            && !x.IsAutomaticCostOfGoodsSalesTransaction
                            && x.InventoryItem?.Key == InventoryItem
                            && x.Supplier?.Key == Supplier
                            && x.Qty != null
                            && x.Qty.Value != 0
                )
                .OrderByDescending(x => x.Date)
                .ThenByDescending(x => x.Qty!.Value < 0)
                .ToArray();

            var rows = new Row[data.Length];

            for (var i = 0; i < rows.Length; i++)
            {
                var transaction = data[i];
                var row = new Row();

                // Both handlers come from the entry's parent transaction, so rows from the same
                // transaction open the same record.
                row.Edit = TransactionViewer.GetEditHandler(FileID, transaction.Transaction)!;
                row.View = TransactionViewer.GetViewHandler(FileID, transaction.Transaction)!;

                row.Cells =
                [
                    new Cell
                    {
                        Value = transaction.Date,
                    },

                    new Cell
                    {
                        Value = transaction.Transaction.GetTransactionName()
                    },

                    new Cell
                    {
                        Value = transaction.TransactionLine?.GetDescriptionOrNull(transaction.Transaction)
                                ?? transaction.Transaction.GetDescriptionOrNull()
                    },

                    new Cell
                    {
                        Value = transaction.Qty!.Value,
                        IsFlagged = transaction.Qty.Value < 0
                    }
                ];

                rows[i] = row;
            }

            return rows;
        }

    }

}
