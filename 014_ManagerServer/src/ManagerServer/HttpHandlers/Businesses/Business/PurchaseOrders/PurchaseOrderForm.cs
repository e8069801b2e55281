using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseOrders
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for purchase orders.
    /// </summary>
    internal sealed class PurchaseOrderForm : NakedVueForm<PurchaseOrder>
    {
    }
}
