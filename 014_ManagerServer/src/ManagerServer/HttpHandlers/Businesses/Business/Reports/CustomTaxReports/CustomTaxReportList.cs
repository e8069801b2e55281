/*
 * Lists the custom tax reports of one Type in the current file, ordered by start date, as a table
 * with edit and view links per row. A New Report button in the heading opens CustomTaxReportForm
 * carrying the same Type, so PreGet can stamp it on the new record. When no report matches, a
 * large New Report button is shown instead and the method returns before the table is built.
 */
using HttpFramework.Html;
using ManagerServer.Extensions;
using Manager.Model;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomTaxReports
{
	internal sealed class CustomTaxReportList : HtmlResource
	{
		/// <summary>
		/// Filter for the listed reports; reports of other types in the same file are not shown.
		/// </summary>
		public Guid Type;

		public override void Get()
		{
			using (new Template(this, ManagerServer.Globalization.Strings.TaxReports))
			{
				// Materialised once so the emptiness check and the row loop read the same
				// snapshot.
				var items =
					Objects
					.Get(FileID.Value)
					.OfType<CustomTaxReport>()
					.Where(x => x.Type == Type)
					.OrderBy(x => x.From)
					.ToArray();

				using (Div("panel panel-default"))
				{
					using (Div("panel-heading"))
					{
						using (Span("header"))
							Write(ManagerServer.Globalization.Strings.TaxReport);

						// Type is passed so a report created from here lands in this same list.
						var form = new CustomTaxReportForm
						{
							FileID = FileID,
							Type = Type,
							Referrer = ToReferrer()
						};

						using (A(form.ToUrl(), "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
							Write(ManagerServer.Globalization.Strings.NewReport);
					}

					// With no reports, a table with only headers would be shown, so a centred call
					// to action replaces it.
					if (false.Equals(items.Any()))
					{
						using (Div("well", style: "text-align: center; padding: 50px"))
						{
							var form = new CustomTaxReportForm
							{
								FileID = FileID,
								Type = Type,
								Referrer = ToReferrer()
							};

							using (A(form.ToUrl(), "btn btn-primary btn-lg", style: "font-weight: bold"))
								Write(ManagerServer.Globalization.Strings.NewReport);
						}

						// Leaves before the table; the using blocks still close the panel and
						// template.
						return;
					}

					using (Table("table table-striped"))
					{
						using (THead())
						using (Tr())
						{
							using (Th(style: "text-align: center"))
								Img("resources/webalys/_16px/edition-35.png", style: "opacity: 0.1");

							using (Th(style: "text-align: center"))
								Img("resources/webalys/_16px/edition-29.png", style: "opacity: 0.1");

							using (Th(style: "width: 1px; text-align: center; white-space: nowrap"))
								Write(ManagerServer.Globalization.Strings.FromDate);

							using (Th(style: "width: 1px; text-align: center; white-space: nowrap"))
								Write(ManagerServer.Globalization.Strings.ToDate);

							using (Th(style: "width: 1px; text-align: center; white-space: nowrap"))
								Write(ManagerServer.Globalization.Strings.Accounting_Method);

							using (Th())
							{
								Write(ManagerServer.Globalization.Strings.Description);
							}
						}

						foreach (var item in items)
						{
							using (Tr())
							{
								using (Td(style: "width: 1px"))
								{
									// Only Key is passed for editing; the form loads the stored
									// record, and PreGet skips its defaults because Key is set.
									var link = new CustomTaxReportForm
									{
										FileID = FileID,
										Key = item.Key,
										Referrer = ToReferrer()
									};

									using (A(link.ToUrl(), "btn-xs btn-default btn"))
										Write(ManagerServer.Globalization.Strings.Edit);
								}

								using (Td(style: "width: 1px"))
								{
									// Type and Key are given to the view so it can find this
									// report and link back to the right list.
									var link = new CustomTaxReportView
									{
										FileID = FileID,
										Type = item.Type,
										Key = item.Key
									};

									using (A(link.ToUrl(), "btn-xs btn-default btn"))
										Write(ManagerServer.Globalization.Strings.View);
								}

								using (Td(style: "text-align: center; white-space: nowrap; width: 100px"))
									Write(item.From.ToLocalShortDisplayString());

								using (Td(style: "text-align: center; white-space: nowrap; width: 100px"))
									Write(item.To.ToLocalShortDisplayString());

								using (Td(style: "text-align: center; width: 1px; white-space: nowrap"))
								{
									// Only the two known bases print text; any other value leaves
									// the cell empty.
									if (item.AccountingBasis == Manager.Model.Enums.AccountingBasis.Accrual)
										Write(ManagerServer.Globalization.Strings.Accrual_basis);

									if (item.AccountingBasis == Manager.Model.Enums.AccountingBasis.Cash)
										Write(ManagerServer.Globalization.Strings.Cash_basis);
								}

								// Description is free user text, so it is HTML-encoded before
								// being written into the page.
								using (Td())
									Write(System.Net.WebUtility.HtmlEncode(item.Description));
							}
						}
					}
				}
			}
		}
	}
}
