/*
 * Builds the statement of changes in capital accounts: one row per member with an opening balance,
 * one movement column per subaccount that had postings in the period, and a closing balance. It
 * reads accrual-basis transactions on the capital accounts control account up to the report's To
 * date, or today when To is empty, and flips their sign so that credit balances show as positive.
 * Each movement cell links to a transaction listing for the same member, subaccount and date
 * range.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager.Extensions;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Model.Master;
using DateTimeWithTimeZone = Manager.DateTimeWithTimeZone;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.StatementOfChangesInCapitalAccounts
{
	internal sealed class StatementOfChangesInCapitalAccountsView : Report<Manager.Model.StatementOfChangesInCapitalAccounts>
	{
		public override string Name { get { return Strings.StatementOfChangesInCapitalAccounts; } }
		public override HttpHandler ParentHandler { get { return new StatementOfChangesInCapitalAccountsList { FileID = FileID }; } }
		public override HttpHandler EditHandler { get { return new StatementOfChangesInCapitalAccountsForm { FileID = FileID, Key = Key, Referrer = ToReferrer() }; } }

		public override ViewModel GetViewModel(Manager.Model.StatementOfChangesInCapitalAccounts report)
		{
			var viewModel = new ViewModel();

			viewModel.Title = report.Title;
			viewModel.Subtitle = String.Format(Strings.For_the_period_from_XXX_to_XXX, report.From.ToLocalShortDisplayString(), (report.To ?? DateTimeWithTimeZone.Today).ToLocalShortDisplayString());
			viewModel.Footer = report.Footer;

			var category = ChartOfAccountsCategory.CapitalAccounts;

			// SingleOrDefault yields null when no control account has this key, which leaves the
			// category as capital accounts; it throws if two control accounts share the key.
			var controlAccount = Objects.Get(FileID.Value).OfType<ControlAccount>().SingleOrDefault(x => x.Key == ChartOfAccounts.CapitalAccounts);

			if (controlAccount != null)
			{
				// The control account may sit under liabilities or sales instead; any other
				// category keeps the default, and all three categories picked here get sign -1
				// below.
				if (controlAccount.Category == ChartOfAccountsCategory.Liabilities)
					category = ChartOfAccountsCategory.Liabilities;

				if (controlAccount.Category == ChartOfAccountsCategory.Sales)
					category = ChartOfAccountsCategory.Sales;
			}

			// Credit-normal categories are flipped so a credit balance shows positive; e.g. a
			// stored BaseAmount of -500 in capital accounts displays as 500.
			var sign = 1;
			if (category == ChartOfAccountsCategory.CapitalAccounts) sign = -1;
			if (category == ChartOfAccountsCategory.Liabilities) sign = -1;
			if (category == ChartOfAccountsCategory.Sales) sign = -1;

			// Where is deferred, so this filter runs again each time a query below enumerates it;
			// transactions dated after To never count in any column.
			var transactions = this.GetTransactions(AccountingBasis.Accrual)
				.Where(x => x.Account == ChartOfAccounts.CapitalAccounts && x.Date <= (report.To ?? DateTimeWithTimeZone.Today));

			// Only subaccounts with a posting dated on or after From get a column; for example, a
			// subaccount used only before From adds nothing to the layout.
			var activeMemberAccounts = new HashSet<Guid>(transactions
				.Where(x => x.Date >= report.From && x.MemberAccount != null)
				.Select(x => x.MemberAccount.Value)
				.Distinct()
				.ToArray());

			var capitalAccounts = Objects.Get(FileID.Value)
				.OfType<CapitalAccount>()
				.OrderBy(x => x.Name)
				.ToArray();

			var capitalSubaccounts = Objects.Get(FileID.Value)
				.OfType<CapitalSubaccount>()
				.Where(x => activeMemberAccounts.Contains(x.Key))
				.ToList();

			// Expense claims is keyed by a fixed Guid, so a CapitalSubaccount is built in memory
			// for it to give it a named column next to the stored ones.
			if (activeMemberAccounts.Contains(Manager.Model.Master.CapitalAccounts.ExpenseClaims))
				capitalSubaccounts.Add(new CapitalSubaccount { Key = Manager.Model.Master.CapitalAccounts.ExpenseClaims, Name = Strings.ExpenseClaims });

			// Sorting after the add puts the expense claims column in alphabetical order among the
			// rest.
			capitalSubaccounts = capitalSubaccounts.OrderBy(x => x.Name).ToList();

			viewModel.Columns.Add(new Column { Name = Strings.Opening_balance, Total = true, NumberStyle = NumberStyle.CurrencyParentheses });

			foreach (var capitalSubaccount in capitalSubaccounts)
				viewModel.Columns.Add(new Column { Name = capitalSubaccount.Name, Total = true, NumberStyle = NumberStyle.CurrencyParentheses });

			viewModel.Columns.Add(new Column { Name = Strings.Closing_balance, Total = true, NumberStyle = NumberStyle.CurrencyParentheses, IsBold = true });

			foreach (var member in capitalAccounts)
			{
				// Running sum for the closing cell, made of the opening balance plus each movement
				// cell: 1,000 opening, +200 in one subaccount and -50 in another closes at 1,150.
				var total = 0M;

				// Opening balance is everything posted before From; expense claims inside the
				// period appear in their own movement column.
				var openingBalance = transactions.Where(x => x.Date < report.From && x.Member == member.Key).Sum(x => x.BaseAmount) * sign;

				total += openingBalance;

				// A member with zero opening balance still gets a row if it has any
				// posting in the period, even if those net to zero.
				var data = transactions.Where(x => x.Date >= report.From && x.Member == member.Key).Any();

				if (openingBalance != 0 || data)
				{
					var row = new Row { Name = member.Name };

					row.Cells.Add(new Cell { Value = openingBalance });

					foreach (var memberAccount in capitalSubaccounts)
					{
						// Expense claims in the period are counted here under their own column.
						var amount = transactions.Where(x => x.Date >= report.From && x.Member == member.Key && x.MemberAccount == memberAccount.Key).Sum(x => x.BaseAmount) * sign;

						total += amount;

						// The drill-down link repeats the report's date range and fixes both
						// member and subaccount, so its listing matches the figure in this cell.
						row.Cells.Add(new Cell { Value = amount, HttpHandler = new StatementOfChangesInCapitalAccountTransactions { FileID = FileID, From = report.From, To = report.To ?? DateTimeWithTimeZone.Today, Member = member.Key, MemberAccount = memberAccount.Key, Parentheses = true } });
					}

					row.Cells.Add(new Cell { Value = total });

					viewModel.Rows.Add(row);
				}
			}

			return viewModel;
		}
	}
}
