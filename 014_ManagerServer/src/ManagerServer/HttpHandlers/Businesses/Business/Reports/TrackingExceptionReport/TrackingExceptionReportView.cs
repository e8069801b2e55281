/*
 * Builds the tracking exception report: for each profit and loss group, it lists accounts that
 * have transactions without a tracking code in the report period and shows their summed base
 * amount. An open end date is treated as today, both in the subtitle and in the range filter. Each
 * amount cell links to TrackingExceptionReportTransactions with the same account and range, so the
 * drill-down lists the entries behind the total.
 */
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.TrackingExceptionReport
{
	internal sealed class TrackingExceptionReportView : Report<global::Manager.Model.TrackingExceptionReport>
	{
		public override string Name
		{
			get
			{
				return Strings.TrackingExceptionReport;
			}
		}
		public override HttpHandler ParentHandler
		{
			get
			{
				return new TrackingExceptionReportList
				{
					FileID = FileID
				};
			}
		}
		public override HttpHandler EditHandler
		{
			get
			{
				return new TrackingExceptionReportForm
				{
					FileID = FileID,
					Key = Key,
					Referrer = ToReferrer()
				};
			}
		}

		public override ViewModel GetViewModel(global::Manager.Model.TrackingExceptionReport report)
		{
			var viewModel = new ViewModel();

			// A null To is shown as today, matching the filter applied below.
			viewModel.Subtitle = String.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), (report.To ?? Manager.DateTimeWithTimeZone.Today).ToLocalShortDisplayString());

			// Accrual basis here must stay in step with the basis used by the drill-down query.
			var model = Extensions.ChartOfAccountsModel.GetModel(this, true, AccountingBasis.Accrual);

			viewModel.Columns.Add(new Report.Column { Name = Strings.Amount, NumberStyle = Report.NumberStyle.DebitCredit, Total = true });

			foreach (var group in model.ProfitAndLossStatement)
			{
				var groupRow = new Report.GroupRow { Name = group.Name };

				foreach (var account in group.GetAllAccounts())
				{
					// Both ends are inclusive; a transaction dated exactly on From or To is
					// counted.
					var transactions = account.Transactions.Where(x => (x.Date >= report.From) && (x.Date <= (report.To ?? Manager.DateTimeWithTimeZone.Today))).ToArray();

					// Accounts whose transactions in range all carry a tracking code get no row.
					if (transactions.Any(x => (x.TrackingCode.HasValue.Equals(false))))
					{
						var row = new Report.Row { Name = account.Name };

						// Example: untracked amounts 100 and -30 plus a tracked 50 give 70.
						var amount = transactions.Where(x => (x.TrackingCode.HasValue.Equals(false))).Sum(x => x.BaseAmount);

						row.Cells.Add(new Report.Cell
						{
							Value = amount,
							HttpHandler = new TrackingExceptionReportTransactions
							{
								FileID = FileID,
								AccountID = account.Key,
								From = report.From,
								To = (report.To ?? Manager.DateTimeWithTimeZone.Today)
							}
						});

						groupRow.Rows.Add(row);
					}
				}

				// The group row is added even when no account in it produced a row.
				viewModel.Rows.Add(groupRow);
			}

			return viewModel;
		}
	}
}
