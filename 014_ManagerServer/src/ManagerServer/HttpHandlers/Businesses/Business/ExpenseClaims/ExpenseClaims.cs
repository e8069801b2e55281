namespace ManagerServer.HttpHandlers.Businesses.Business.ExpenseClaims
{
    /// <summary>The expense claims tab's list, built from its model.</summary>
    sealed class ExpenseClaims : NakedTable<Manager.Model.ExpenseClaim>
    {
    }
}
