namespace ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for inter-account transfers.
    /// </summary>
    internal sealed class InterAccountTransferForm : NakedVueForm<Manager.Model.InterAccountTransfer>
    {
        protected override System.DateTime? GetTransactionDate(Manager.Model.InterAccountTransfer o) => o.Date;
    }
}
