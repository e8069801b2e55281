using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices
{
	/// <param name="Value">See PurchaseInvoice.AmountsTaxInclusive</param>
	internal class PurchaseInvoiceAmountsTaxInclusiveDefaultForm
		: PurchaseOrders.PurchaseOrderAmountsTaxInclusiveDefaultForm
	{
	}
}
