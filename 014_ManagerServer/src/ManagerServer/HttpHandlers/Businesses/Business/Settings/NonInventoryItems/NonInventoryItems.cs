namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.NonInventoryItems
{
    /// <summary>The settings' non-inventory items, built from its model.</summary>
    [NamespaceEntry]
    sealed class NonInventoryItems : NakedTable<Manager.Model.NonInventoryItem>
    {
    }
}
