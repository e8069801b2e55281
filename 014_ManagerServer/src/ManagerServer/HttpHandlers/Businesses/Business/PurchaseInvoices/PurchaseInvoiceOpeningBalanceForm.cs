/*
 * Renders an update-only form for a purchase invoice's opening balance: one right-aligned text
 * input whose data attribute binds it to ConversionBalance.
 */
using System;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.PurchaseInvoices
{
	internal sealed class PurchaseInvoiceOpeningBalanceForm : Form<PurchaseInvoice>
	{
		public Guid? Type;

		protected override string Text { get { return Strings.PurchaseInvoice; } }
		protected override bool IsUpdateOnly { get { return true; } }

		protected override void InnerGet()
		{
			using (Div(cssClass: "form-group"))
			{
				using (Label()) { Write(Strings.Opening_balance); }

				using (Div(cssClass: "controls", style: "white-space: nowrap"))
				{
					InputText(
						data: "value: ConversionBalance",
						cssClass: "form-control input-sm",
						style: "width: 100px; margin-bottom: 0px; text-align: right; display: inline");
				}
			}
		}
	}
}
