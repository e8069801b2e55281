/*
 * Lists every tracking exception report in the file, ordered by start date, with edit and view
 * links, following the same layout as the custom tax report list but without a type filter or
 * accounting method column. The second class is the drill-down that TrackingExceptionReportView
 * links from each amount: it returns the general ledger transactions for one account that carry no
 * tracking code within a date range. The report's end date may be empty, in which case the list
 * leaves that cell blank.
 */
using HttpFramework.Html;
using ManagerServer.Extensions;
using Manager.Model;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.TrackingExceptionReport
{
	internal sealed class TrackingExceptionReportList : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, ManagerServer.Globalization.Strings.TrackingExceptionReport))
			{
				// No type filter: every tracking exception report in the file appears here.
				var items = Objects
					.Get(FileID.Value)
					.OfType<global::Manager.Model.TrackingExceptionReport>()
					.OrderBy(x => x.From)
					.ToArray();

				using (Div("panel panel-default"))
				{
					using (Div("panel-heading"))
					{
						using (Span("header"))
							Write(ManagerServer.Globalization.Strings.TrackingExceptionReport);

						var form = new TrackingExceptionReportForm
						{
							FileID = FileID,
							Referrer = ToReferrer()
						};

						using (A(form.ToUrl(), "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
							Write(ManagerServer.Globalization.Strings.NewReport);
					}

					// Empty list shows a single prominent New Report button and returns before any
					// table is rendered.
					if (false.Equals(items.Any()))
					{
						using (Div("well", style: "text-align: center; padding: 50px"))
						{
							var form = new TrackingExceptionReportForm
							{
								FileID = FileID,
								Referrer = ToReferrer()
							};

							using (A(form.ToUrl(), "btn btn-primary btn-lg", style: "font-weight: bold"))
								Write(ManagerServer.Globalization.Strings.NewReport);
						}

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

							using (Th())
							{
								Write(ManagerServer.Globalization.Strings.Description);
							}
						}

						foreach (var item in items)
						{
							using (Tr())
							{
								// The edit form receives the record Key and a referrer so saving
								// can return to this list.
								using (Td(style: "width: 1px"))
								{
									var link = new TrackingExceptionReportForm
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
									// No referrer is passed to the view; its ParentHandler leads
									// back to this list instead.
									var link = new TrackingExceptionReportView
									{
										FileID = FileID,
										Key = item.Key
									};

									using (A(link.ToUrl(), "btn-xs btn-default btn"))
										Write(ManagerServer.Globalization.Strings.View);
								}

								using (Td(style: "text-align: center; white-space: nowrap; width: 100px"))
									Write(item.From.ToLocalShortDisplayString());

								// To is nullable; an open-ended report shows a blank end date
								// here.
								using (Td(style: "text-align: center; white-space: nowrap; width: 100px"))
									if (item.To.HasValue)
										Write(item.To.Value.ToLocalShortDisplayString());

								using (Td())
									Write(System.Net.WebUtility.HtmlEncode(item.Description));
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Drill-down listing behind each amount in TrackingExceptionReportView; the view sets
	/// AccountID, From and To to match the row it summed.
	/// </summary>
	internal sealed class TrackingExceptionReportTransactions : TransactionViewer
	{
		public Guid AccountID;
		/// <summary>
		/// Nullable; if left null the lifted comparison x.Date &gt;= From is false, so no
		/// transaction is returned.
		/// </summary>
		public DateTime? From;
		/// <summary>
		/// Inclusive upper bound; the view passes today when the report has no end date.
		/// </summary>
		public DateTime To;

		protected override global::Manager.Query.Transaction[] GetTransactions()
		{
			var trackingDictionary = Objects.Get(FileID.Value).OfType<global::Manager.Model.TrackingCode>().ToDictionary(x => x.Key);

			// Uses accrual basis, matching the chart of accounts model the view sums from, and
			// keeps only non-zero amounts on this account that have no tracking code and fall
			// within From to To inclusive.
			return global::Manager.Query
				.GeneralLedgerTransactions
				.GetAllGeneralLedgerTransactions(Objects, FileID.Value, global::Manager.Model.Enums.AccountingBasis.Accrual)
				.Where
				(
					x =>
						(false.Equals(x.BaseAmount == Decimal.Zero)) &&
						(x.Account == AccountID) &&
						(x.TrackingCode.HasValue.Equals(false)) &&
						(x.Date >= From) &&
						(x.Date <= To)
				)
				.ToArray();
		}
	}
}
