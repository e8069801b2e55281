using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Suppliers
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for suppliers.
    /// </summary>
    internal sealed class SupplierForm : NakedVueForm<Supplier>
    {
    }
}
