namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ProfitAndLossStatement
{
    /// <summary>The profit and loss statement's reports (the reports index names it; the tree holds no profit and loss report), built from its model.</summary>
    sealed class ProfitAndLossStatementList : NakedTable<Manager.Model.ProfitAndLossStatement>
    {
    }

    sealed class ProfitAndLossStatementForm : NakedVueForm<Manager.Model.ProfitAndLossStatement>
    {
    }
}
