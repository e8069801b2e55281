namespace ManagerServer.HttpHandlers.Businesses.Business.SalesOrders
{
    /// <summary>The sales orders tab's list and form, built from its model.</summary>
    sealed class SalesOrders : NakedTable<Manager.Model.SalesOrder>
    {
    }

    sealed class SalesOrderForm : NakedVueForm<Manager.Model.SalesOrder>
    {
    }
}
