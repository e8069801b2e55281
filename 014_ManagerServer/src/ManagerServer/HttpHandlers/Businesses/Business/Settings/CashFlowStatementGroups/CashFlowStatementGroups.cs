namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CashFlowStatementGroups
{
    /// <summary>The settings' cash flow statement groups, built from its model.</summary>
    [NamespaceEntry]
    sealed class CashFlowStatementGroups : NakedTable<Manager.Model.CashFlowStatementGroup>
    {
    }

    sealed class CashFlowStatementGroupForm : NakedVueForm<Manager.Model.CashFlowStatementGroup>
    {
    }
}
