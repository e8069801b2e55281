using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Suppliers
{
    /// <summary>
    /// The view base class shows the supplier's fields.
    /// </summary>
    internal sealed class SupplierView : NakedView<Supplier>
    {
    }
}
