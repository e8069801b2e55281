using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices
{
    /// <summary>
    /// The Vue form base class supplies all behaviour for purchase invoices.
    /// </summary>
    internal sealed class PurchaseInvoiceForm : NakedVueForm<PurchaseInvoice>
    {
        protected override System.DateTime? GetTransactionDate(PurchaseInvoice o) => o.IssueDate;
        protected override void BeforeCreateOrUpdate(PurchaseInvoice o) => TransactionLine.KeyDisbursements(o.Lines, Objects.Get(FileID.Value).OfType<PurchaseInvoice>().SingleOrDefault(x => x.Key == o.Key)?.Lines);
    }
}
