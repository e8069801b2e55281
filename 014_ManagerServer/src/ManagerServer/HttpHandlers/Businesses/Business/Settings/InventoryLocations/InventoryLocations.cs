namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations
{
    /// <summary>The settings' inventory locations, built from its model.</summary>
    [NamespaceEntry]
    sealed class InventoryLocations : NakedTable<Manager.Model.InventoryLocation>
    {
    }

    sealed class InventoryLocationForm : NakedVueForm<Manager.Model.InventoryLocation>
    {
    }
}
