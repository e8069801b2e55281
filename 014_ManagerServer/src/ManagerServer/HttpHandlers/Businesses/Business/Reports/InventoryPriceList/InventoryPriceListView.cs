using System;
using System.Linq;
using HttpFramework;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business.Reports;

namespace ManagerServer.HttpHandlers.Business.InventoryPriceList
{
    /// <summary>
    /// One row per active inventory item (only those whose custom field holds the filter when the
    /// report filters by one), with the purchase and sale prices the item holds.
    /// </summary>
    internal sealed class InventoryPriceListView : Report<Manager.Model.InventoryPriceList>
    {
        public override string Name
        {
            get { return Strings.InventoryPriceList; }
        }

        public override HttpHandler ParentHandler
        {
            get { return new Businesses.Business.Reports.InventoryPriceList.InventoryPriceList { FileID = FileID }; }
        }

        public override HttpHandler EditHandler
        {
            get { return new InventoryPriceListForm { FileID = FileID, Key = Key, Referrer = ToReferrer() }; }
        }

        public override Report.ViewModel GetViewModel(Manager.Model.InventoryPriceList report)
        {
            var m = new Report.ViewModel { Title = report.Name };
            m.Columns.Add(new Report.Column { Name = Strings.PurchaseCost });
            m.Columns.Add(new Report.Column { Name = Strings.SalePrice });

            var items = Objects.Get(FileID.Value).OfType<Manager.Model.InventoryItem>().Where(x => !x.Inactive);
            if (report.FilterByCustomField && report.CustomField.HasValue)
            {
                m.Subtitle = report.Filter;
                items = items.Where(x => x.CustomFields != null && x.CustomFields.TryGetValue(report.CustomField.Value, out var value) && value == report.Filter);
            }

            foreach (var item in items.OrderBy(x => x.ToString()))
            {
                var row = new Report.Row { Name = item.ToString() };
                row.Cells.Add(new Report.Cell { Value = item.PurchasePrice });
                row.Cells.Add(new Report.Cell { Value = item.SalePrice });
                m.Rows.Add(row);
            }

            return m;
        }
    }
}
