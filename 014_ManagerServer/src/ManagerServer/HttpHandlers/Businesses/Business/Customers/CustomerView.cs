using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
    /// <summary>
    /// The view base class shows the customer's fields.
    /// </summary>
    internal sealed class CustomerView : NakedView<Customer>
    {
    }
}
