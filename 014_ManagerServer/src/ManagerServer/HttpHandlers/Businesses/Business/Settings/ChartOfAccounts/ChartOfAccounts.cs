namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts
{
    /// <summary>The settings' chart of accounts: the business's accounts by the forms of this namespace.</summary>
    [NamespaceEntry]
    sealed class ChartOfAccounts : NakedForms
    {
        protected override string GetTitle() => Globalization.Strings.ChartOfAccounts;
    }

    sealed class BalanceSheetAccountForm : NakedVueForm<Manager.Model.BalanceSheetAccount>
    {
    }

    sealed class ProfitAndLossStatementAccountForm : NakedVueForm<Manager.Model.ProfitAndLossStatementAccount>
    {
    }
}
