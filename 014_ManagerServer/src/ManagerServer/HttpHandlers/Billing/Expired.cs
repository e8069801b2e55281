/*
 * Renders the page shown once a free trial has ended. It is a centered card with an apology that
 * names the server's host, a button to the credit card entry page, and a small note on how to
 * reach support about a mistake or an extension.
 */
using HttpFramework;

namespace ManagerServer.HttpHandlers.Billing
{
	sealed class Expired : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, "Free Trial Expired"))
			{
					using (Div(style: "padding: 50px; margin-left: auto; margin-right: auto; max-width: 600px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc; text-align: center; line-height: 200%"))
					{
						using (P(style: "line-height: 175%; text-shadow: 1px 1px 0px #fff; font-weight: bold"))
							Write("Sorry, your free trial has expired. To restore access to your cloud server <span style=\"color: #333; font-weight: bold; padding: 3px; background-color: #ffffcc\">" + Request.Url.Host.ToLowerInvariant() + "</span>, you will need to enter your credit card details now.");
						Br();
						using (A(new CreditCardDetails().ToUrl(), @class: "btn btn-primary btn-lg", style: "font-weight: bold"))
							Write("Enter My Credit Card Details");
						Br();
						Br();
						using (P(style: "font-size: 11px; line-height: 175%; color: #666; text-shadow: 1px 1px 0px #fff"))
							Write("If this is a mistake or if you need more time with the trial, please get in touch with us at <a href=\"mailto:support@vendor.example\">support@vendor.example</a>.");
					}
				}
			}
	}
}
