/*
 * Renders the update-only form for the default sales quote notes: one labelled multi-line
 * textarea, 500 by 100 pixels, bound to Value.
 */
using HttpFramework;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesQuotes
{
	internal class SalesQuoteDefaultNotesForm : Form<SalesQuoteDefaultNotes>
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
				return Strings.Notes;
			}
		}

		protected override void InnerGet()
		{
			using (base.Div(null, "form-group", null, null, null))
			{
				using (base.Label(null, null, null, null, null, null))
				{
					base.Write(Strings.Notes);
				}
				base.Textarea(null, "form-control input-sm", "width: 500px; height: 100px", null, null, null, null, "value: Value", null, new bool?(true), false, null);
			}
		}
	}
}
