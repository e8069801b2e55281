using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryItems
{
    /// <summary>The inventory items of the business with their prices and the quantity on hand (as the ledger holds it).</summary>
    public sealed class InventoryItems : Table
    {
        protected override string GetTitle() => Strings.InventoryItems;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewInventoryItem, HttpHandler = new InventoryItemForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override TitleButton[] GetFooterButtons() => new[]
        {
            new TitleButton { Name = Strings.Import, HttpHandler = new ImportInventoryItems { FileID = FileID } },
            new TitleButton { Name = Strings.FindAndMerge, HttpHandler = new MergeInventoryItems { FileID = FileID } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Code, IsOptional = true },
            new Column { Name = Strings.Name },
            new Column { Name = Strings.PurchaseCost, Type = typeof(decimal) },
            new Column { Name = Strings.SalePrice, Type = typeof(decimal) },
            new Column { Name = Strings.Qty, Type = typeof(decimal) },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var onHand = new Manager.Query.GeneralLedger.GeneralLedger(FileID).Where(x => x.GeneralLedgerAccount.IsInventoryOnHand && x.InventoryItem != null).ToLookup(x => x.InventoryItem.Key);
            var referrer = ToReferrer();
            return objects.OfType<InventoryItem>().Where(o => !o.IsFormDefault()).OrderBy(x => x.Code).ThenBy(x => x.Name).Select(x => new Row
            {
                Edit = new InventoryItemForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                Cells = new[]
                {
                    new Cell { Value = x.Code },
                    new Cell { Value = x.Name },
                    new Cell { Value = x.PurchasePrice },
                    new Cell { Value = x.SalePrice },
                    new Cell { Value = onHand[x.Key].Sum(y => y.Qty ?? 0m) },
                },
            }).ToArray();
        }
    }
}
