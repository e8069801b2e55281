namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryKits
{
    /// <summary>The settings' inventory kits, built from its model.</summary>
    [NamespaceEntry]
    sealed class InventoryKits : NakedTable<Manager.Model.InventoryKit>
    {
    }
}
