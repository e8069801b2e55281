/*
 * Defines the form for a billable time report, whose model type is WorkInProgressReport, with From
 * and To date inputs and an optional description. InnerGet writes each field as a labelled
 * form-group.
 */
using System;
using HttpFramework;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.WorkInProgressReport
{
	sealed class WorkInProgressReportForm : Form<Manager.Model.WorkInProgressReport>
	{
		protected override String Text
		{
			get
			{
				return ManagerServer.Globalization.Strings.Billable_time;
			}
		}

		protected override void PreGet(Manager.Model.WorkInProgressReport o)
		{
			// Only a report without a Key gets defaults, and both dates start at today, so a new
			// report covers a single day until it is edited.
			if (!Key.HasValue)
			{
				o.From = Manager.DateTimeWithTimeZone.Today;
				o.To = Manager.DateTimeWithTimeZone.Today;
			}
		}

		protected override void InnerGet()
		{
			using (Div("form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.FromDate);

				using (Div("controls"))
					InputDate("From");
			}

			using (Div("form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.ToDate);

				using (Div("controls"))
					InputDate("To");
			}

			using (Div("form-group"))
			{
				using (Label())
					Write(ManagerServer.Globalization.Strings.Description);

				InputText(css: "form-control input-sm", style: "width: 300px", placeHolder: ManagerServer.Globalization.Strings.Optional, data: "value: Description");
			}
		}
	}
}
