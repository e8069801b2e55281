using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for customers.
    /// </summary>
    internal sealed class CustomerForm : NakedVueForm<Customer>
    {
    }
}
