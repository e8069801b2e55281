namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryRevaluations
{
    /// <summary>An inventory revaluation: the change in value of each item on hand (the revaluation worksheet fills it).</summary>
    internal sealed class InventoryRevaluationForm : NakedVueForm<Manager.Model.InventoryRevaluation>
    {
        protected override System.DateTime? GetTransactionDate(Manager.Model.InventoryRevaluation o) => o.Date;
    }
}
