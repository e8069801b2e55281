/*
 * Lists every payslip contributions summary report stored under FileID, ordered by start date. A
 * header link always opens a blank PayslipContributionsSummaryForm. With no reports, the page
 * shows only a large new-report button and stops. Otherwise a table gives each report an Edit link
 * to the form and a View link to PayslipContributionsSummaryView.
 */
using HttpFramework;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.PayslipContributionsSummary
{
	internal sealed class PayslipContributionsSummaryList : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, Strings.PayslipContributionsSummary))
			{
				// ToArray runs the query once, so the emptiness check and the row loop see the
				// same reports. OrderBy is stable, so reports sharing a From date keep the order
				// Objects.Get returned.
				var models = Objects.Get(FileID.Value).OfType<Manager.Model.PayslipContributionsSummary>().OrderBy(x => x.From).ToArray();

				using (Div(null, "panel panel-default"))
				{
					using (Div(null, "panel-heading"))
					{
						using (Span(null, "header")) { Write(Strings.PayslipContributionsSummary); }

						using (A(new PayslipContributionsSummaryForm { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-default btn-sm", "font-weight: bold; margin-left: 10px")) { Write(Strings.NewReport); }
					}

					if (!models.Any())
					{
						using (Div(null, "well", "text-align: center; padding: 50px"))
						using (A(new PayslipContributionsSummaryForm { FileID = FileID, Referrer = ToReferrer() }.ToUrl(), null, "btn btn-primary btn-lg", "font-weight: bold")) { Write(Strings.NewReport); }

						// Returning inside the using blocks still disposes the well, panel and
						// template, so the page is finished without a table.
						return;
					}

					using (Table(null, "table table-striped"))
					{
						using (THead())
						using (Tr())
						{
							// These two icon-only headers sit over the Edit and View button
							// columns.
							using (Th(null, null, "text-align: center")) { Img("resources/webalys/_16px/edition-35.png", "opacity: 0.1"); }
							using (Th(null, null, "text-align: center")) { Img("resources/webalys/_16px/edition-29.png", "opacity: 0.1"); }
							using (Th(null, null, "width: 1px; text-align: center; white-space: nowrap")) { Write(Strings.FromDate); }
							using (Th(null, null, "width: 1px; text-align: center; white-space: nowrap")) { Write(Strings.ToDate); }
							using (Th()) { Write(Strings.Description); }
						}

						foreach (var model in models)
						using (Tr())
						{
							// The edit link passes the report's Key so the form loads that report
							// instead of defaulting dates. Referrer lets the form return here
							// afterwards, while the view link carries no referrer.
							using (Td(null, null, "width: 1px")) using (A(new PayslipContributionsSummaryForm { FileID = FileID, Key = model.Key, Referrer = ToReferrer() }.ToUrl(), null, "btn-xs btn-default btn")) { Write(Strings.Edit); }
							using (Td(null, null, "width: 1px")) using (A(new PayslipContributionsSummaryView { FileID = FileID, Key = model.Key }.ToUrl(), null, "btn-xs btn-default btn")) { Write(Strings.View); }
							using (Td(null, null, "text-align: center; white-space: nowrap; width: 100px")) Write(model.From.ToLocalShortDisplayString());
							// To is nullable, and an unset end date leaves the cell empty.
							using (Td(null, null, "text-align: center; white-space: nowrap; width: 100px")) { if (model.To.HasValue) Write(model.To.Value.ToLocalShortDisplayString()); }
							// Only the free-text description is HTML-encoded here. The dates come
							// from formatting calls.
							using (Td()) Write(System.Net.WebUtility.HtmlEncode(model.Description));
						}
					}
				}
			}
		}
	}
}
