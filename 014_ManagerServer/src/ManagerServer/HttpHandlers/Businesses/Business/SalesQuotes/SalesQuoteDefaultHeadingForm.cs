/*
 * Renders the update-only form for the default sales quote heading: one large text input bound to
 * Value, labelled Heading, with Quote passed as its placeholder text.
 */
using HttpFramework;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
	internal class SalesQuoteDefaultHeadingForm : Form<SalesQuoteDefaultHeading>
	{
		protected override bool IsUpdateOnly
		{
			get
			{
				return true;
			}
		}

		protected override string Text
		{
			get
			{
				return Strings.Heading;
			}
		}

		protected override void InnerGet()
		{
			using (base.Div(null, "form-group", null, null, null))
			{
				using (base.Label(null, null, null, null, null, null))
				{
					base.Write(Strings.Heading);
				}
				base.InputText(null, "form-control input-lg", null, "width: 350px", null, null, false, Strings.Quote, "value: Value", null, false, null, null, null, new bool?(true), null);
			}
		}
	}
}
