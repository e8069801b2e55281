using System;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ProfitAndLossStatement
{
    /// <summary>The profit and loss statements, each for its period.</summary>
    sealed class ProfitAndLossStatementList : NakedObjectsWithAutomaticRows<Manager.Model.ProfitAndLossStatement>
    {
        protected override void OnGetNewButton() => Write(Strings.NewReport);

        [NakedObjects.Default, NakedObjects.Center, NakedObjects.MinWidth]
        public DateTime[] GetFrom(Manager.Model.ProfitAndLossStatement[] rows) => rows.Select(x => x.From).ToArray();

        [NakedObjects.Default, NakedObjects.Center, NakedObjects.MinWidth]
        public DateTime[] GetTo(Manager.Model.ProfitAndLossStatement[] rows) => rows.Select(x => x.To).ToArray();
    }

    /// <summary>A profit and loss statement for its period: the income, less the expenses, and the net profit (loss), each
    /// account with what the ledger holds over the period.</summary>
    sealed class ProfitAndLossStatementView : Report2<Manager.Model.ProfitAndLossStatement>
    {
        public override string Name => Strings.Profit_and_loss_statement;

        public override HttpFramework.HttpHandler ParentHandler => new ProfitAndLossStatementList { FileID = FileID };

        public override HttpFramework.HttpHandler EditHandler => new ProfitAndLossStatementForm { FileID = FileID, Key = Key };

        public override ViewModel GetViewModel(Manager.Model.ProfitAndLossStatement report)
        {
            var model = new ViewModel { Subtitle = string.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), report.To.ToLocalShortDisplayString()) };
            model.Columns.Add(new Column { Name = report.To.ToLocalShortDisplayString(), IsBold = true });
            var groups = Categories(report.From, report.To, (ChartOfAccountsCategory.Income, -1, false), (ChartOfAccountsCategory.Expenses, -1, true));
            model.Rows.AddRange(new Row[] { groups[0], groups[1], new TotalRow { Name = Strings.Net_profit_loss } });
            return model;
        }
    }

    sealed class ProfitAndLossStatementForm : NakedVueForm<Manager.Model.ProfitAndLossStatement>
    {
    }
}
