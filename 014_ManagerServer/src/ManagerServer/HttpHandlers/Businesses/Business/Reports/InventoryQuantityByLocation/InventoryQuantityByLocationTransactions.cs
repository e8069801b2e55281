using System;
using System.Linq;
using Manager.Model.Enums;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.InventoryQuantityByLocation
{
    /// <summary>The quantities of an item moved at a location (none: at no known location), newest first.</summary>
    internal sealed class InventoryQuantityByLocationTransactions : Table
    {
        public Guid InventoryItem;
        public Guid? InventoryLocation;

        protected override string GetTitle() => Objects.Get(FileID.Value).SingleOrDefault(InventoryItem)?.ToString();

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Globalization.Strings.Date, Type = typeof(DateTime) },
            new Column { Name = Globalization.Strings.Description },
            new Column { Name = Globalization.Strings.Qty, Type = typeof(decimal), Sum = true, IsBold = true },
        };

        protected override System.Collections.Generic.IEnumerable<Row> GetRows()
        {
            var locations = Objects.Get(FileID.Value).Where(x => x is Manager.Model.InventoryLocation || x is Manager.Model.Customer || x is Manager.Model.Supplier).Select(x => x.Key).ToHashSet();
            return Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, AccountingBasis.Modified)
                .Where(x => x.Qty.HasValue && x.Account == InventoryItem)
                .Where(x => (x.InventoryLocation.HasValue && locations.Contains(x.InventoryLocation.Value) ? x.InventoryLocation : null) == InventoryLocation)
                .OrderByDescending(x => x.Date)
                .Select(x => new Row { Cells = new[] { new Cell { Value = x.Date }, new Cell { Value = x.Description }, new Cell { Value = x.Qty.Value } } });
        }
    }
}
