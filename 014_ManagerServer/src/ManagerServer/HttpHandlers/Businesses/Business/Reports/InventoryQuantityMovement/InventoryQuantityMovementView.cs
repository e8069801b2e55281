/*
 * Builds the inventory quantity movement report, with one row per inventory item. Each row shows
 * the quantity before the period, then the quantities bought or assembled, from production orders,
 * sold and adjusted within the period, and the balance at its end. GetViewModel loads all
 * inventory items and the accrual-basis ledger transactions up to the end date, groups them by
 * item, then sums Qty per column type. ParentHandler and EditHandler link back to the list and to
 * the edit form for the same key.
 */
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using TransactionType = Manager.Query.TransactionType;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryQuantityMovement
{
    internal sealed class InventoryQuantityMovementView : Report<Manager.Model.InventoryQuantityMovement>
    {
        public override string Name
        {
            get
            {
                return Strings.InventoryQuantityMovement;
            }
        }

        public override HttpHandler ParentHandler
        {
            get
            {
                return new InventoryQuantityMovementList { FileID = FileID };
            }
        }

        public override HttpHandler EditHandler
        {
            get
            {
                return new InventoryQuantityMovementForm { FileID = this.FileID, Key = Key, Referrer = ToReferrer() };
            }
        }

        public override ViewModel GetViewModel(Manager.Model.InventoryQuantityMovement report)
        {
            var m = new ViewModel();

            m.Subtitle = string.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), report.To.ToLocalShortDisplayString());

            m.Columns.Add(new Column { Name = Strings.Opening_balance, NumberStyle = NumberStyle.Quantity, Total = true });
            m.Columns.Add(new Column { Name = Strings.Purchases, Total = true, NumberStyle = NumberStyle.Quantity });
            m.Columns.Add(new Column { Name = Strings.ProductionOrders, Total = true, NumberStyle = NumberStyle.Quantity });
            m.Columns.Add(new Column { Name = Strings.Sales, Total = true, NumberStyle = NumberStyle.Quantity });
            m.Columns.Add(new Column { Name = Strings.Adjustments, Total = true, NumberStyle = NumberStyle.Quantity });
            m.Columns.Add(new Column { Name = Strings.Closing_balance, IsBold = true, NumberStyle = NumberStyle.Quantity, Total = true });

            // Keyed by item Key so that ledger transactions can be matched to items through their
            // Account.
            var inventoryItems = Objects.Get(FileID.Value).OfType<Manager.Model.InventoryItem>().ToDictionary(x => x.Key);

            // Only transactions up to the end date whose Account is an inventory item are kept,
            // since later ones cannot affect any column. Grouping gives each item its own array,
            // which the sums below scan several times.
            var transactions = Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, Manager.Model.Enums.AccountingBasis.Accrual)
                .Where(x => x.Date <= report.To && inventoryItems.ContainsKey(x.Account))
                .ToArray()
                .GroupBy(x => x.Account)
                .ToDictionary(x => x.Key, x => x.ToArray());

            // Rows come out ordered by the item's display text.
            foreach (var item in inventoryItems.Values.OrderBy(x => x.ToString()))
            {
                // Items with no transaction up to the end date get no row.
                if (transactions.ContainsKey(item.Key))
                {
                    var itemTransactions = transactions[item.Key];

                    // Anything dated before From counts as opening, as does any OpeningBalance
                    // transaction even if it is dated inside the period. Transactions with a null
                    // Qty are ignored in every column.
                    var positiveOpeningBalance = itemTransactions.Where(x => x.Date < report.From || x.Type == TransactionType.OpeningBalance).Where(x => x.Qty != null).Sum(x => x.Qty.Value);
                    var positive = itemTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && (x.Type == TransactionType.AmendmentForPurchase || x.Type == TransactionType.PurchaseCreditTax || x.Type == TransactionType.PurchaseCredit || x.Type == TransactionType.Assembly)).Where(x => x.Qty != null).Sum(x => x.Qty.Value);
                    var milestone = itemTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && x.Type == TransactionType.ProductionOrder).Where(x => x.Qty != null).Sum(x => x.Qty.Value);
                    var sales = itemTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && (x.Type == TransactionType.AmendmentForSale || x.Type == TransactionType.Sales || x.Type == TransactionType.SalesCredit)).Where(x => x.Qty != null).Sum(x => x.Qty.Value);
                    var adjustment = itemTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && (x.Type == TransactionType.Adjustment || x.Type == TransactionType.AccrualAdjustment || x.Type == TransactionType.InventoryWriteOff || x.Type == TransactionType.AdjustmentInventory)).Where(x => x.Qty != null).Sum(x => x.Qty.Value);

                    // Closing sums every transaction up to To whatever its type, so it need not
                    // equal the sum of the other columns when a type falls in none of them. For
                    // example, with Qty values of 10 before From, 5 from a purchase and -3 from a
                    // sale, and nothing else, the row shows 10, 5, 0, -3, 0, 12.
                    var closing = itemTransactions.Where(x => x.Date <= report.To).Where(x => x.Qty != null).Sum(x => x.Qty.Value);

                    // An item whose only activity comes before the period, such as an opening
                    // balance with no movement, is left out even when its closing balance is
                    // nonzero.
                    if (positive != 0 || milestone != 0 || sales != 0 || adjustment != 0)
                    {
                        var o = new Row { Name = item.ToString() };
                        o.Cells.Add(new Cell { Value = positiveOpeningBalance });
                        o.Cells.Add(new Cell { Value = positive });
                        o.Cells.Add(new Cell { Value = milestone });
                        o.Cells.Add(new Cell { Value = sales });
                        o.Cells.Add(new Cell { Value = adjustment });
                        o.Cells.Add(new Cell { Value = closing });

                        m.Rows.Add(o);
                    }
                }
            }

            return m;
        }
    }
}
