/*
 * Builds the billable time report, which shows each customer's movement on the unbilled billable
 * time account over the report period. GetViewModel reads all accrual-basis general ledger
 * transactions up to To on that account and groups them by customer. Each customer's group becomes
 * one row of five sums that match the five columns. ParentHandler and EditHandler link back to the
 * list and to the form for this Key.
 */
using System;
using System.Linq;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.WorkInProgressReport
{
	sealed class WorkInProgressReportView : Report<Manager.Model.WorkInProgressReport>
	{
		public override String Name
		{
			get
			{
				return ManagerServer.Globalization.Strings.Billable_time;
			}
		}

		public override HttpFramework.HttpHandler ParentHandler
		{
			get
			{
				return new WorkInProgressReportList { FileID = FileID };
			}
		}

		public override HttpFramework.HttpHandler EditHandler
		{
			get
			{
				return new WorkInProgressReportForm() { FileID = FileID, Key = Key, Referrer = ToReferrer() };
			}
		}

		public override Report.ViewModel GetViewModel(Manager.Model.WorkInProgressReport report)
		{
			var vm = new Report.ViewModel();

			vm.Subtitle = String.Format(ManagerServer.Globalization.Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), report.To.ToLocalShortDisplayString());

			vm.Columns.Add(new Report.Column { Name = ManagerServer.Globalization.Strings.Opening_balance, Total = true, NumberStyle = Report.NumberStyle.CurrencyParentheses });
			vm.Columns.Add(new Report.Column { Name = ManagerServer.Globalization.Strings.Additions, Total = true, NumberStyle = Report.NumberStyle.CurrencyParentheses });
			vm.Columns.Add(new Report.Column { Name = ManagerServer.Globalization.Strings.Invoiced, Total = true, NumberStyle = Report.NumberStyle.CurrencyParentheses });
			vm.Columns.Add(new Report.Column { Name = ManagerServer.Globalization.Strings.Adjustments, Total = true, NumberStyle = Report.NumberStyle.CurrencyParentheses });
			vm.Columns.Add(new Report.Column { Name = ManagerServer.Globalization.Strings.Closing_balance, Total = true, IsBold = true, NumberStyle = Report.NumberStyle.CurrencyParentheses });

			// ToDictionary throws if two customers share a Key. The dictionary serves both as the
			// source of names and as the filter for transactions.
			var customers = Objects.Get(FileID.Value).OfType<Manager.Model.Customer>().ToDictionary(x => x.Key);

			var transactionsAfterDate = Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, Manager.Model.Enums.AccountingBasis.Accrual)
				.Where(x => x.Date <= report.To && x.Account == Manager.Model.ChartOfAccounts.BillableTimeUnbilled)
				.ToArray();

			// Transactions with no BillableTimeCustomer, or naming a customer not in the
			// dictionary, are dropped here and appear in no row.
			var transactions = transactionsAfterDate
				.Where(x => x.BillableTimeCustomer.HasValue && customers.ContainsKey(x.BillableTimeCustomer.Value))
				.GroupBy(x => x.BillableTimeCustomer.Value)
				.ToDictionary(x => x.Key, x => x.ToArray());

			// Customers are listed by name, and those with no transactions up to To are skipped.
			foreach (var customer in customers.Values.OrderBy(x => x.Name))
			{
				if (transactions.ContainsKey(customer.Key))
				{
					var customerTransactions = transactions[customer.Key];
					var row = new Report.Row { Name = customer.Name };

					// Every transaction up to To falls either into opening (before From) or into
					// exactly one of the three period sums, so closing equals their total. For
					// example, opening 100, invoices -40, batch 0 and other 10 give a closing of
					// 70.
					var opening = customerTransactions.Where(x => x.Date < report.From).Sum(x => x.BaseAmount);
					var invoiceTotal = customerTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && x.Type == Manager.Query.TransactionType.SaleInvoice).Sum(x => x.BaseAmount);
					var batchInvoiced = customerTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && x.Type == Manager.Query.TransactionType.BatchInvoice).Sum(x => x.BaseAmount);
					var adjustment = customerTransactions.Where(x => x.Date >= report.From && x.Date <= report.To && x.Type != Manager.Query.TransactionType.SaleInvoice && x.Type != Manager.Query.TransactionType.BatchInvoice).Sum(x => x.BaseAmount);
					var closing = customerTransactions.Where(x => x.Date <= report.To).Sum(x => x.BaseAmount);

					// Opening is not tested, because when all three period sums are zero, closing
					// equals opening, so a zero closing means a zero opening too.
					if (invoiceTotal != 0 || batchInvoiced != 0 || adjustment != 0 || closing != 0)
					{
						// Cells must follow the order of the columns added above.
						row.Cells.Add(new Report.Cell { Value = opening });
						row.Cells.Add(new Report.Cell { Value = invoiceTotal });
						row.Cells.Add(new Report.Cell { Value = batchInvoiced });
						row.Cells.Add(new Report.Cell { Value = adjustment });
						row.Cells.Add(new Report.Cell { Value = closing });

						vm.Rows.Add(row);
					}
				}
			}

			return vm;
		}
	}
}
