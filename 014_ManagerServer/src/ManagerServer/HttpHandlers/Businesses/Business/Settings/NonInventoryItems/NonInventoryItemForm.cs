using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.NonInventoryItems
{
    /// <summary>
    /// The form built from the model for non-inventory items (sold or bought, keeping no quantity).
    /// </summary>
    internal sealed class NonInventoryItemForm : NakedVueForm<NonInventoryItem>
    {
    }
}
