/*
 * Renders the input form for the tracking exception report, which has From and Until date pickers
 * and an optional Description text box. InnerGet writes the markup, and PreGet preloads a date
 * range only for a report that has no Key yet, so an existing report keeps its stored dates.
 */
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.TrackingExceptionReport
{
	internal sealed class TrackingExceptionReportForm : Form<Manager.Model.TrackingExceptionReport>
	{
		protected override string Text
		{
			get
			{
				return ManagerServer.Globalization.Strings.TrackingExceptionReport;
			}
		}

		public TrackingExceptionReportForm()
		{
		}

		protected override void InnerGet()
		{
			using (base.Div(null, "form-group", null, null, null))
			{
				using (base.Label(null, null, null, null, null, null))
				{
					base.Write(ManagerServer.Globalization.Strings.FromDate);
				}
				using (base.Div(null, "controls", null, null, null))
				{
					this.InputDate("From", null);
				}
			}
			using (base.Div(null, "form-group", null, null, null))
			{
				using (base.Label(null, null, null, null, null, null))
				{
					base.Write(ManagerServer.Globalization.Strings.Until);
				}
				using (base.Div(null, "controls", null, null, null))
				{
					this.InputDate("To", null);
				}
			}
			using (base.Div(null, "form-group", null, null, null))
			{
				using (base.Label(null, null, null, null, null, null))
				{
					base.Write(ManagerServer.Globalization.Strings.Description);
				}
				// The binding string ties this text box to the model's Description, and the
				// Optional text is its placeholder.
				base.InputText(null, "form-control input-sm", null, "width: 300px", null, null, false, ManagerServer.Globalization.Strings.Optional, "value: Description", null, false, null, null, null, null, null);
			}
		}

		protected override void PreGet(Manager.Model.TrackingExceptionReport o)
		{
			if (!this.Key.HasValue)
			{
				// The default range runs from the earliest transaction to today.
				DateTime minTransactionDate = ManagerServer.Extensions.MinTransactionDate.GetMinTransactionDate(this);
				o.From = new DateTime?(minTransactionDate);
				// To defaults to Today as given by DateTimeWithTimeZone.
				o.To = new DateTime?(Manager.DateTimeWithTimeZone.Today);
			}
		}
	}
}
