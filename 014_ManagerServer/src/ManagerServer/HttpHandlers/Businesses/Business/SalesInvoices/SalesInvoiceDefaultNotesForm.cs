using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices
{
	/// <summary>
	/// Edit-only form for the notes pre-filled on new recurring sales invoices (bound to Value, as the
	/// sales quote one).
	/// </summary>
	internal class SalesInvoiceDefaultNotesForm : Form<Manager.Model.SalesInvoiceDefaultNotes>
	{
		protected override void InnerGet()
		{
			using (Div(null, "form-group", null, null, null))
			{
				using (Label(null, null, null, null, null, null))
					Write(Strings.Notes);
				Textarea(null, "form-control input-sm", "width: 500px; height: 100px", null, null, null, null, "value: Value", null, true, false, null);
			}
		}

		protected override bool IsUpdateOnly => true;
		protected override string Text => Strings.Notes;
	}
}
