using System;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ProfitAndLossStatement
{
    /// <summary>The profit and loss statement for a period (this year to today unless the address gives one): the income,
    /// less the expenses, and the net profit (loss), each account with what the ledger holds over the period.</summary>
    sealed class ProfitAndLossStatementList : Report2
    {
        public DateTime? From, To;

        public override string Name => Strings.Profit_and_loss_statement;

        DateTime Start => From ?? new DateTime(End.Year, 1, 1);

        DateTime End => To ?? Manager.DateTimeWithTimeZone.Today;

        protected override void Parameters() => DateInputs(("From", Strings.FromDate, Start), ("To", Strings.ToDate, End));

        public override ViewModel GetViewModel()
        {
            var model = new ViewModel { Subtitle = string.Format(Strings.For_the_period_from_XXX_to_XXX, Start.ToLocalShortDisplayString(), End.ToLocalShortDisplayString()) };
            model.Columns.Add(new Column { Name = End.ToLocalShortDisplayString(), IsBold = true });
            var groups = Categories(Start, End, (ChartOfAccountsCategory.Income, -1, false), (ChartOfAccountsCategory.Expenses, -1, true));
            model.Rows.AddRange(new Row[] { groups[0], groups[1], new TotalRow { Name = Strings.Net_profit_loss } });
            return model;
        }
    }

    sealed class ProfitAndLossStatementForm : NakedVueForm<Manager.Model.ProfitAndLossStatement>
    {
    }
}
