using System;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.BalanceSheet
{
    /// <summary>The balance sheet at a date (today unless the address gives one): the assets, less the liabilities, the net
    /// assets, and the equity that stands against them, each account with the balance the ledger holds (as the summary).</summary>
    sealed class BalanceSheetList : Report2
    {
        public DateTime? Date;

        public override string Name => Strings.Balance_sheet;

        protected override void Parameters() => DateInputs(("Date", Strings.Date, Date ?? Manager.DateTimeWithTimeZone.Today));

        public override ViewModel GetViewModel()
        {
            var date = Date ?? Manager.DateTimeWithTimeZone.Today;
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
