using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryKits
{
    /// <summary>
    /// The form built from the model for inventory kits (items sold together as one).
    /// </summary>
    internal sealed class InventoryKitForm : NakedVueForm<InventoryKit>
    {
    }
}
