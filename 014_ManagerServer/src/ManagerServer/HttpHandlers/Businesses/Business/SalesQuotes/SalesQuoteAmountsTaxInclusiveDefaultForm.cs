/*
 * Reuses the sales invoice tax-inclusive default form unchanged for sales quotes.
 */
using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
	internal class SalesQuoteAmountsTaxInclusiveDefaultForm : SalesInvoiceAmountsTaxInclusiveDefaultForm
	{
	}
}
