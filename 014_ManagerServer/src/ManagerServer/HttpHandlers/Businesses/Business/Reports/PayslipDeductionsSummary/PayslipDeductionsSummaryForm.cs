/*
 * Defines the form for a payslip deductions summary report, with From and To date inputs and an
 * optional description. When no Key is set, PreGet fills both dates before the form is drawn.
 * InnerGet then writes each field as a labelled form-group, and the date inputs are named after
 * the model's From and To properties.
 */
using System;
using System.Linq;
using HttpFramework;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.PayslipDeductionsSummary
{
	sealed class PayslipDeductionsSummaryForm : Form<Manager.Model.PayslipDeductionsSummary>
	{
		protected override String Text
		{
			get
			{
				return ManagerServer.Globalization.Strings.PayslipDeductionsSummary;
			}
		}

		protected override void PreGet(Manager.Model.PayslipDeductionsSummary o)
		{
			// A missing Key means a new report; an existing report keeps its saved dates, and only
			// a new one gets From from GetMinTransactionDate and To set to today.
			if (!Key.HasValue)
			{
				var from = this.GetMinTransactionDate();
				o.From = from;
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
					Write(ManagerServer.Globalization.Strings.Until);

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
