/*
 * Renders an update-only form for the purchase-order default of whether amounts include tax: one
 * checkbox bound to Value, labelled with the same text as the form title.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseOrders
{
	/// <param name="Value">See PurchaseInvoice.AmountsTaxInclusive</param>
	internal class PurchaseOrderAmountsTaxInclusiveDefaultForm
		: Form<PurchaseOrderAmountsTaxInclusiveDefault>
	{
		protected override bool IsUpdateOnly { get { return true; } }
		protected override string Text { get { return Strings.AmountsAreTaxInclusive; } }

		protected override void InnerGet()
		{
			using (Div(cssClass: "form-group"))
			using (Div(cssClass: "checkbox"))
			using (Label())
			{
				InputCheckbox(data: "checked: Value");
				Write(Strings.AmountsAreTaxInclusive);
			}
		}
	}
}
