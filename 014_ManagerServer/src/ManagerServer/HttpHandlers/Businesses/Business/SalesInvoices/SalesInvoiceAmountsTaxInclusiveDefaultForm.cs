using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
	/// <summary>Whether new sales invoices' amounts include tax (the sales quote and credit note forms
	/// are this one), as PurchaseOrderAmountsTaxInclusiveDefaultForm is for purchase orders.</summary>
	internal class SalesInvoiceAmountsTaxInclusiveDefaultForm : Form<SalesInvoiceAmountsTaxInclusiveDefault>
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
