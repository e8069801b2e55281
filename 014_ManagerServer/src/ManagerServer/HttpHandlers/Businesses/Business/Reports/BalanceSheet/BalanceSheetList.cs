using System;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.BalanceSheet
{
    /// <summary>The balance sheets, each at its date.</summary>
    sealed class BalanceSheetList : NakedObjectsWithAutomaticRows<Manager.Model.BalanceSheet>
    {
        protected override void OnGetNewButton() => Write(Strings.NewReport);

        [NakedObjects.Default, NakedObjects.Center, NakedObjects.MinWidth]
        public DateTime[] GetDate(Manager.Model.BalanceSheet[] rows) => rows.Select(x => x.Date).ToArray();
    }

    /// <summary>A balance sheet at its date: the assets, less the liabilities, the net assets, and the equity that stands
    /// against them, each account with the balance the ledger holds (as the summary).</summary>
    sealed class BalanceSheetView : Report2<Manager.Model.BalanceSheet>
    {
        public override string Name => Strings.Balance_sheet;

        public override HttpFramework.HttpHandler ParentHandler => new BalanceSheetList { FileID = FileID };

        public override HttpFramework.HttpHandler EditHandler => new BalanceSheetForm { FileID = FileID, Key = Key };

        public override ViewModel GetViewModel(Manager.Model.BalanceSheet report)
        {
            var date = report.Date;
            var model = new ViewModel { Subtitle = string.Format(Strings.As_at_XXX, date.ToLocalShortDisplayString()) };
            model.Columns.Add(new Column { Name = date.ToLocalShortDisplayString(), IsBold = true });
            var groups = Categories(null, date, (ChartOfAccountsCategory.Assets, 1, false), (ChartOfAccountsCategory.Liabilities, 1, true), (ChartOfAccountsCategory.Equity, -1, false));
            model.Rows.AddRange(new Row[] { groups[0], new TotalRow { Name = Strings.Total + " " + groups[0].Name.ToLowerInvariant() }, groups[1], new TotalRow { Name = Strings.Net_assets }, groups[2],
                new SimpleRow { Name = Strings.Total_equity, Cells = { new Cell { Value = groups[2].Rows.Sum(x => x.GetCells()[0].Value) } } } });
            return model;
        }
    }

    sealed class BalanceSheetForm : NakedVueForm<Manager.Model.BalanceSheet>
    {
    }
}
