using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryItems
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for inventory items.
    /// </summary>
    internal sealed class InventoryItemForm : NakedVueForm<InventoryItem>
    {
    }
}
