using System.Reflection;
using HttpFramework;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business;
using R = ManagerServer.HttpHandlers.Businesses.Business.Reports;

namespace ManagerServer.Extensions
{
	/// <summary>
	/// The reports of a business, as the reports index lists them (by category, in two columns): each leads to its list
	/// of reports (or its form where the report is made anew each time). A report that can be switched off shows while
	/// the business's Reports object (CustomizeReports) has it on; in the reports index a user with custom access sees
	/// the reports granted instead (as the settings are).
	/// </summary>
	internal static class Reports
	{
		internal sealed class Collection
		{
			public Item BalanceSheet, ProfitAndLossStatement, StartingBalances, CashSummary, CashAccountSummary;
			public Item StatementOfChangesInCapitalAccounts, TrackingExceptionReport, ForeignCurrencyRevaluationWorksheet, CustomTaxReports, CustomerStatements;
			public Item WorkInProgress, SupplierStatements, PayslipDeductionsSummary, PayslipContributionsSummary;
			public Item InventoryQuantityMovement, InventoryPriceList, InventoryRevaluationWorksheet, InventoryQuantityByLocation;
			public Item InventoryValueMovement, InvestmentRevaluationWorksheet, InvestmentSummary;

			public Item[] GetAll() => typeof(Collection).GetFields(BindingFlags.Public | BindingFlags.Instance).Select(x => (Item)x.GetValue(this)).ToArray();
		}

		/// <summary>One report: Name is the field of Manager.Model.Reports that shows it and of UserPermissions that grants it.</summary>
		internal sealed class Item
		{
			public string Name;
			public string DisplayName;
			public string Category;
			/// <summary>The column (1 or 2) of the customize page the report stands in.</summary>
			public int Column;
			/// <summary>Listed on the customize page.</summary>
			public bool CanToggle;
			public HttpHandler HttpHandler;
			public bool Visible;
		}

		/// <summary>The reports index: as the current user may see them.</summary>
		internal static Collection GetReports(this BusinessTemplate page) => GetReports(page, page.FileID == null ? Guid.Empty : BusinessTemplate.ToKey(page.FileID), true);

		internal static Collection GetReports(this HttpHandler httpHandler) => GetReports(httpHandler, httpHandler.FileID ?? Guid.Empty);

		internal static Collection GetReports(this HttpHandler httpHandler, Guid fileId) => GetReports(httpHandler, fileId, false);

		static Collection GetReports(HttpHandler httpHandler, Guid fileId, bool applyUserPermissions)
		{
			var chosen = ApplicationData.Get(fileId).Single<Manager.Model.Reports>();

			// The balance sheet and the profit and loss statement have no field: they always show.
			Item Report<T>(string name, string displayName, string category, int column) where T : HttpHandler, new() =>
				new Item
				{
					Name = name, DisplayName = displayName, Category = category, Column = column, CanToggle = true, HttpHandler = BusinessTemplate.Open<T>(fileId),
					Visible = typeof(Manager.Model.Reports).GetField(name)?.GetValue(chosen) is not false,
				};

			var reports = new Collection
			{
				BalanceSheet = Report<R.BalanceSheet.BalanceSheetList>("BalanceSheet", Strings.Balance_sheet, Strings.Accounting, 1),
				ProfitAndLossStatement = Report<R.ProfitAndLossStatement.ProfitAndLossStatementList>("ProfitAndLossStatement", Strings.Profit_and_loss_statement, Strings.Accounting, 1),
				StartingBalances = Report<R.StartingBalances.StartingBalances>("StartingBalances", Strings.StartingBalances, Strings.Accounting, 1),
				CashSummary = Report<R.CashSummary.CashSummaryList>("CashSummary", Strings.CashSummary, Strings.Accounting, 1),
				CashAccountSummary = Report<R.CashAccountSummary.CashAccountSummaryList>("CashAccountSummary", Strings.CashAccountSummary, Strings.Accounting, 1),
				StatementOfChangesInCapitalAccounts = Report<R.StatementOfChangesInCapitalAccounts.StatementOfChangesInCapitalAccountsList>("StatementOfChangesInCapitalAccounts", Strings.StatementOfChangesInCapitalAccounts, Strings.Accounting, 1),
				TrackingExceptionReport = Report<R.TrackingExceptionReport.TrackingExceptionReportList>("TrackingExceptionReport", Strings.TrackingExceptionReport, Strings.Accounting, 1),
				ForeignCurrencyRevaluationWorksheet = Report<R.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet.ForeignCurrencyRevaluationWorksheetList>("ForeignCurrencyRevaluationWorksheet", Strings.ForeignCurrencyRevaluationWorksheet, Strings.Accounting, 1),
				CustomTaxReports = Report<R.CustomTaxReports.CustomTaxReportList>("CustomTaxReports", new Manager.Model.VatReturn().Name, Strings.Tax, 1),
				CustomerStatements = Report<R.CustomerStatement.CustomerStatementsForm>("CustomerStatements", Strings.CustomerStatements, Strings.Customers, 2),
				WorkInProgress = Report<R.WorkInProgressReport.WorkInProgressReportList>("WorkInProgress", Strings.WorkInProgress, Strings.Customers, 2),
				SupplierStatements = Report<R.SupplierStatement.SupplierStatementsForm>("SupplierStatements", Strings.SupplierStatements, Strings.Suppliers, 2),
				PayslipDeductionsSummary = Report<R.PayslipDeductionsSummary.PayslipDeductionsSummaryList>("PayslipDeductionsSummary", Strings.PayslipDeductionsSummary, Strings.Employees, 2),
				PayslipContributionsSummary = Report<R.PayslipContributionsSummary.PayslipContributionsSummaryList>("PayslipContributionsSummary", Strings.PayslipContributionsSummary, Strings.Employees, 2),
				InventoryQuantityMovement = Report<R.InventoryQuantityMovement.InventoryQuantityMovementList>("InventoryQuantityMovement", Strings.InventoryQuantityMovement, Strings.InventoryItems, 2),
				InventoryPriceList = Report<R.InventoryPriceList.InventoryPriceList>("InventoryPriceList", Strings.InventoryPriceList, Strings.InventoryItems, 2),
				InventoryRevaluationWorksheet = Report<R.InventoryItems.InventoryRevaluationWorksheet.InventoryRevaluationWorksheetList>("InventoryRevaluationWorksheet", Strings.InventoryRevaluationWorksheet, Strings.InventoryItems, 2),
				InventoryQuantityByLocation = Report<R.InventoryQuantityByLocation.InventoryQuantityByLocation>("InventoryQuantityByLocation", Strings.InventoryQuantityByLocation, Strings.InventoryItems, 2),
				InventoryValueMovement = Report<R.InventoryValueMovement.InventoryValueMovementList>("InventoryValueMovement", Strings.InventoryValueMovement, Strings.InventoryItems, 2),
				InvestmentRevaluationWorksheet = Report<R.Investments.InvestmentRevaluationWorksheet.InvestmentRevaluationWorksheetList>("InvestmentRevaluationWorksheet", Strings.InvestmentRevaluationWorksheet, Strings.Investments, 2),
				InvestmentSummary = Report<R.Investments.InvestmentSummary.InvestmentSummaryList>("InvestmentSummary", Strings.InvestmentSummary, Strings.Investments, 2),
			};
			// The tax reports list is the VAT Return's.
			((R.CustomTaxReports.CustomTaxReportList)reports.CustomTaxReports.HttpHandler).Type = new Manager.Model.VatReturn().UUID;

			if (applyUserPermissions)
			{
				var permissions = httpHandler.GetCurrentUserPermissions(System.Text.Encoding.UTF8.GetBytes(fileId.ToString("N")));
				if (!permissions.FullAccess)
					foreach (var report in reports.GetAll())
						report.Visible = permissions.Reports?.ContainsKey(report.Name) == true;
			}

			return reports;
		}
	}
}
