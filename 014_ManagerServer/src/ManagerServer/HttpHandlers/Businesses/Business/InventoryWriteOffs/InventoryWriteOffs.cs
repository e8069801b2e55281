namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryWriteOffs
{
    /// <summary>The inventory write-offs tab's list and form, built from its model.</summary>
    sealed class InventoryWriteOffs : NakedTable<Manager.Model.InventoryWriteOff>
    {
    }

    sealed class InventoryWriteOffForm : NakedVueForm<Manager.Model.InventoryWriteOff>
    {
        protected override System.DateTime? GetTransactionDate(Manager.Model.InventoryWriteOff o) => o.Date;
    }
}
