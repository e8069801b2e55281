namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.BalanceSheet
{
    /// <summary>The balance sheet's reports (the reports index names it; the tree holds no balance sheet report), built from its model.</summary>
    sealed class BalanceSheetList : NakedTable<Manager.Model.BalanceSheet>
    {
    }

    sealed class BalanceSheetForm : NakedVueForm<Manager.Model.BalanceSheet>
    {
    }
}
