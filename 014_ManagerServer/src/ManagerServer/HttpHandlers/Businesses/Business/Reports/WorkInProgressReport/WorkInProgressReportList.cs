/*
 * Lists the saved billable time reports of the current file, earliest From date first, with links
 * to create, edit or view each one. Get loads all objects for FileID and keeps the
 * WorkInProgressReport ones. It then renders either a centred new-report button when there are
 * none, or a table with one row per report. Links are built from WorkInProgressReportForm and
 * WorkInProgressReportView instances, so their URLs carry FileID and, for rows, the report's Key.
 */
using System;
using System.Linq;
using HttpFramework;
using HttpFramework.Html;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.WorkInProgressReport
{
	sealed class WorkInProgressReportList : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, ManagerServer.Globalization.Strings.Billable_time))
			{
				// ToArray fixes the sorted list once, because it is read both by Any and by the
				// foreach below.
				var reports = Objects.Get(FileID.Value).OfType<Manager.Model.WorkInProgressReport>().OrderBy(x => x.From).ToArray();
				using (Div("panel panel-default"))
				{
					using (var header = Div("panel-heading"))
					{
						using (Span("header"))
							Write(ManagerServer.Globalization.Strings.Billable_time);

						// The new-report link names the view page, not this list, as its referrer
						// and sets AppendKeyToReferrer. The edit links further down use this list
						// as their referrer instead.
						var newUrl = new WorkInProgressReportForm { FileID = FileID, Referrer = new WorkInProgressReportView() { FileID = FileID }.ToReferrer(), AppendKeyToReferrer = true }.ToUrl();
						using (var a = A(newUrl, css: "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
							Write(ManagerServer.Globalization.Strings.NewReport);
					}

					// With no reports, a second, larger new-report button fills the panel instead
					// of an empty table.
					if (!reports.Any())
					{
						using (var div = Div("well", style: "text-align: center; padding: 50px"))
						{
							var newUrl = new WorkInProgressReportForm { FileID = FileID, Referrer = new WorkInProgressReportView() { FileID = FileID }.ToReferrer(), AppendKeyToReferrer = true }.ToUrl();
							using (var a = A(newUrl, css: "btn btn-primary btn-lg", style: "font-weight: bold"))
								Write(ManagerServer.Globalization.Strings.NewReport);
						}
					}
					else
					{
						using (var table = Table(css: "table table-striped"))
						{
							using (THead())
							using (var tr = Tr())
							{
								// The two icon headers sit above the Edit and View button columns.
								using (var th = Th(style: "text-align: center"))
									Img("resources/webalys/_16px/edition-35.png", "opacity: 0.1");

								using (var th = Th(style: "text-align: center"))
									Img("resources/webalys/_16px/edition-29.png", "opacity: 0.1");

								// A width of 1px combined with nowrap shrinks the date columns to
								// fit their content.
								using (var th = Th(style: "width: 1px; text-align: center; white-space: nowrap"))
									Write(ManagerServer.Globalization.Strings.FromDate);

								using (var th = Th(style: "width: 1px; text-align: center; white-space: nowrap"))
									Write(ManagerServer.Globalization.Strings.ToDate);

								using (var th = Th())
									Write(ManagerServer.Globalization.Strings.Description);
							}

							foreach (var report in reports)
							{
								using (var tr = Tr())
								{
									using (var td = Td(style: "width: 1px"))
									{
										var editUrl = new WorkInProgressReportForm() { FileID = FileID, Key = report.Key, Referrer = ToReferrer() }.ToUrl();
										using (var a = A(editUrl, css: "btn-xs btn-default btn"))
											Write(ManagerServer.Globalization.Strings.Edit);

									}
									using (var td = Td(style: "width: 1px"))
									{
										var editUrl = new WorkInProgressReportView() { FileID = FileID, Key = report.Key }.ToUrl();
										using (var a = A(editUrl, css: "btn-xs btn-default btn"))
											Write(ManagerServer.Globalization.Strings.View);

									}
									using (var td = Td(style: "text-align: center; width: 100px; white-space: nowrap"))
										Write(report.From.ToLocalShortDisplayString());

									using (var td = Td(style: "text-align: center; width: 100px; white-space: nowrap"))
										Write(report.To.ToLocalShortDisplayString());

									// Description is free text, so it is HTML-encoded before it is
									// written, while the dates come from
									// ToLocalShortDisplayString.
									using (var td = Td())
										Write(System.Net.WebUtility.HtmlEncode(report.Description));
								}
							}
						}
					}
				}
			}
		}
	}
}
