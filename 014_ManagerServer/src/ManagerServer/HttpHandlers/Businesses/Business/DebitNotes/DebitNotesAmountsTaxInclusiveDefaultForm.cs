/*
 * Debit notes reuse the purchase-invoice tax-inclusive default form and add nothing of their own.
 */
using ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices;

namespace ManagerServer.HttpHandlers.Businesses.Business.DebitNotes
{
    internal class DebitNotesAmountsTaxInclusiveDefaultForm : PurchaseInvoiceAmountsTaxInclusiveDefaultForm
    {
    }
}
