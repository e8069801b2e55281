namespace ManagerServer.HttpHandlers.Businesses.Business.InterAccountTransfers
{
    /// <summary>The inter account transfers tab's list, built from its model.</summary>
    sealed class InterAccountTransfers : NakedTable<Manager.Model.InterAccountTransfer>
    {
        protected override BatchOperations GetBatchOperations() => new InterAccountTransferBatchOperations { FileID = FileID };
    }
}
