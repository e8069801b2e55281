/*
 * Previews a theme by filling the view with fixed sample content rather than a stored record, so a
 * template can be seen with every kind of data. Edit opens ThemeForm for the same key. Attachments
 * are turned off for this view.
 */
using Manager;
using ManagerServer.Globalization;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Themes
{
	sealed class ThemeView : View
	{
		/// <summary>
		/// The referrer lets the edit form return to this preview.
		/// </summary>
		protected override Form GetEditHandler()
		{
			return new ThemeForm { FileID = FileID, Key = this.Key, Referrer = this.ToReferrer() };
		}

		protected override string Header
		{
			get
			{
				return Strings.Theme;
			}
		}

		/// <summary>
		/// Every value set here is fixed sample text and does not depend on any stored transaction.
		/// </summary>
		protected override void UpdateViewData(ViewData o)
		{
			o.title = "Lorem Ipsum";
			o.reference = "1001";
			o.description = "Nullam congue sapien eget porta sollicitudin";

			o.fields.Add(new ViewData.Field { label = Strings.Reference, text = "1001" });
			// The date is today's date in the local short format, so the preview shows the current
			// date formatting.
			o.fields.Add(new ViewData.Field { label = Strings.Date, text = DateTimeWithTimeZone.Today.ToLocalShortDisplayString() });

			o.recipient.name = "Northwind Traders";
			o.recipient.address = "1313 Webfoot Walk\nDuckburg\nCalisota";

			// These five columns fix the order that each row's cells must follow: item,
			// description, unit price, quantity, total.
			o.table.columns.Add(new ViewData.Column { label = Strings.Item });
			o.table.columns.Add(new ViewData.Column { label = Strings.Description });
			// Numeric columns do not wrap; prices and totals align right and quantity is centred.
			o.table.columns.Add(new ViewData.Column { label = Strings.Unit_price, nowrap = true, align = "right" });
			o.table.columns.Add(new ViewData.Column { label = Strings.Qty, nowrap = true, align = "center" });
			o.table.columns.Add(new ViewData.Column { label = Strings.Total, nowrap = true, align = "right" });

			// The three sample rows differ only in item name and description.
			var row = new ViewData.Row();
			row.cells.Add(new ViewData.Cell { text = "Quisque sit" });
			row.cells.Add(new ViewData.Cell { text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit." });
			row.cells.Add(new ViewData.Cell { text = "56.55" });
			row.cells.Add(new ViewData.Cell { text = "34" });
			row.cells.Add(new ViewData.Cell { text = "1212.25" });
			o.table.rows.Add(row);

			row = new ViewData.Row();
			row.cells.Add(new ViewData.Cell { text = "Proin sed" });
			row.cells.Add(new ViewData.Cell { text = "Nam ut lacus molestie, ultrices mauris ac, viverra sapien" });
			row.cells.Add(new ViewData.Cell { text = "56.55" });
			row.cells.Add(new ViewData.Cell { text = "34" });
			row.cells.Add(new ViewData.Cell { text = "1212.25" });
			o.table.rows.Add(row);

			row = new ViewData.Row();
			row.cells.Add(new ViewData.Cell { text = "Cras placerat" });
			row.cells.Add(new ViewData.Cell { text = "Nullam ornare metus eget iaculis mattis" });
			row.cells.Add(new ViewData.Cell { text = "56.55" });
			row.cells.Add(new ViewData.Cell { text = "34" });
			row.cells.Add(new ViewData.Cell { text = "1212.25" });
			o.table.rows.Add(row);

			// Each total carries both its display text and a decimal number. Only the balance due
			// is marked for emphasis.
			o.table.totals.Add(new ViewData.Total { label = Strings.Total, text = "123.22", number = 123.22m });
			o.table.totals.Add(new ViewData.Total { label = Strings.Amount_paid, text = "123.22", number = 123.22m, });
			o.table.totals.Add(new ViewData.Total { label = Strings.Balance_due, text = "123.22", emphasis = true, number = 123.22m, });

			// A long paragraph, so the preview shows how a lengthy custom field renders.
			o.custom_fields.Add(new ViewData.CustomField { label = Strings.CustomField, text = "Vivamus sagittis dui metus, vehicula euismod turpis euismod sed. Mauris dignissim turpis non blandit tristique. Phasellus finibus eget odio sit amet gravida. Vestibulum tincidunt aliquet ipsum quis euismod. Vivamus pretium orci volutpat mollis aliquam. In lobortis fermentum magna, in sodales est gravida eget. Nunc fermentum nisi quis est convallis fringilla. Phasellus sit amet cursus libero." });
		}

		/// <summary>
		/// A sample preview has no record to attach files to.
		/// </summary>
		protected override bool CanHaveAttachments()
		{
			return false;
		}
	}
}
