/*
 * Credit notes reuse the sales-invoice tax-inclusive default form and add nothing of their own.
 */
using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices;

namespace ManagerServer.HttpHandlers.Businesses.Business.CreditNotes
{
    internal class CreditNoteAmountsTaxInclusiveDefaultForm : SalesInvoiceAmountsTaxInclusiveDefaultForm
    {
    }
}
