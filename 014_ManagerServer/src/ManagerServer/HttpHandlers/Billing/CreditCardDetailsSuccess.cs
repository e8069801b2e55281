/*
 * Shows a success page, inside the shared site template, saying the credit card details were
 * updated, with a button back to billing.
 */
namespace ManagerServer.HttpHandlers.Billing
{
	internal sealed class CreditCardDetailsSuccess : HtmlResource
	{
		public override void Get ()
		{
			using (new Template(this, "Credit Card Details"))
			using (Div(style:
				"padding: 50px; margin-left: auto; margin-right: auto; max-width: 600px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc; line-height: 200%"))
			{
				Write("<b>Success</b>");
				Br();
				Write("Your credit card details have been updated.");
				Br();
				Br();
				// The Continue button's target is the URL of a new Billing resource.
				using (A(new Billing().ToUrl(), @class: "btn btn-primary", style: "font-weight: bold"))
					Write("Continue");
			}
		}
	}
}
