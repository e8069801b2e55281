namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryTransfers
{
    /// <summary>The inventory transfers tab's list and form, built from its model.</summary>
    sealed class InventoryTransfers : NakedTable<Manager.Model.InventoryTransfer>
    {
    }

    sealed class InventoryTransferForm : NakedVueForm<Manager.Model.InventoryTransfer>
    {
    }
}
