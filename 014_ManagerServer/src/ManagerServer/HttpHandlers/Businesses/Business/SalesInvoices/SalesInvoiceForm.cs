using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for sales invoices.
    /// </summary>
    internal sealed class SalesInvoiceForm : NakedVueForm<SalesInvoice>
    {
        protected override System.DateTime? GetTransactionDate(SalesInvoice o) => o.IssueDate;
    }
}
