/*
 * Builds the cash summary report view: one column per report period, an inflows group and an
 * outflows group with a row for each non-cash account, then net change, opening cash, currency
 * gains or losses and closing cash rows. Cash accounts are gathered first into a set. That set
 * keeps those accounts out of the two groups and also selects the transactions behind the bottom
 * rows. Every figure sums base-currency amounts of transactions filtered against each period's
 * inclusive From to To range.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashSummary
{
	public sealed class CashSummaryView : Report<Manager.Model.CashSummary>
	{
		public override string Name
		{
			get
			{
				return Strings.CashSummary;
			}
		}

		public override HttpHandler ParentHandler
		{
			get
			{
				return new CashSummaryList()
				{
					FileID = FileID,
				};
			}
		}

		/// <summary>
		/// Editing opens the form for this report key and carries a referrer back to this view.
		/// </summary>
		public override HttpHandler EditHandler
		{
			get
			{
				return new CashSummaryForm()
				{
					FileID = FileID,
					Key = Key,
					Referrer = ToReferrer(),
				};
			}
		}

		public override Report.ViewModel GetViewModel(Manager.Model.CashSummary report)
		{
			Report.ViewModel viewModel = new Report.ViewModel();
			if (!String.IsNullOrWhiteSpace(report.Title))
			{
				viewModel.Title = report.Title;
			}
			// The subtitle reads only the first period, so Periods must hold at least one entry or
			// this line throws.
			viewModel.Subtitle = String.Format(Strings.For_the_period_from_XXX_to_XXX, report.Periods[0].From.ToLocalShortDisplayString(), report.Periods[0].To.ToLocalShortDisplayString());

			for (int i = 0; i < report.Periods.Length; i++)
			{
				string to = report.Periods[i].To.ToLocalShortDisplayString();
				// Each column header is just the period end date, and only the first period's
				// column is bold.
				viewModel.Columns.Add(new Report.Column()
				{
					Name = to,
					NumberStyle = Report.NumberStyle.CurrencyParentheses,
					IsBold = i == 0,
				});
			}

			// Accounts with their transactions on the accrual basis; cash accounts among them are
			// skipped in the groups and reused for the bottom rows.
			GeneralLedgerAccounts2.Account[] all = GeneralLedgerAccounts2.GetAccountsWithTransactions(Objects, FileID.Value, AccountingBasis.Accrual);
			// Holds cash-at-bank and cash-on-hand control accounts plus the two built-in cash
			// accounts; the HashSet absorbs any overlap.
			var cashAccounts = new System.Collections.Generic.HashSet<Guid>();
			foreach (BalanceSheetAccount cashAtBankAccount in Objects.Get(FileID.Value).OfType<BalanceSheetAccount>().Where(x => x.ControlAccount && x.ControlAccountType == ControlAccountType.CashAtBank))
			{
				cashAccounts.Add(cashAtBankAccount.Key);
			}
			foreach (BalanceSheetAccount cashOnHandAccount in Objects.Get(FileID.Value).OfType<BalanceSheetAccount>().Where(x => x.ControlAccount && x.ControlAccountType == ControlAccountType.CashOnHand))
			{
				cashAccounts.Add(cashOnHandAccount.Key);
			}
			cashAccounts.Add(ChartOfAccounts.CashAtBank);
			cashAccounts.Add(ChartOfAccounts.CashOnHand);

			// Pass 0 fills Inflows and pass 1 Outflows, and each non-cash account gets a row in
			// both, even when all its cells are zero.
			for (int i = 0; i < 2; i++)
			{
				string name = i == 0 ? Strings.Inflows : Strings.Outflows;
				Report.GroupRow groupRow = new Report.GroupRow()
				{
					Name = name,
					Total = true,
				};

				foreach (GeneralLedgerAccounts2.Account account in all.OrderBy(x => report.AccountCodes ? x.NameWithCode : x.Name))
				{
					if (cashAccounts.Contains(account.Key))
					{
						continue;
					}

					Report.Row row = new Report.Row()
					{
						Name = report.AccountCodes ? account.NameWithCode : account.Name,
					};
					for (int j = 0; j < report.Periods.Length; j++)
					{
						Transaction[] transactions = account.Transactions
							.Where(x => x.IsCashTransaction && !x.IsOpeningBalance)
							.Where(x => x.Date >= report.Periods[j].From && x.Date <= report.Periods[j].To).ToArray();
						// For retained earnings, only transactions posted to that exact account
						// key are counted.
						if (account.Key == ChartOfAccounts.RetainedEarnings)
						{
							transactions = transactions.Where(x => x.Account == ChartOfAccounts.RetainedEarnings).ToArray();
						}
						decimal amount = transactions.Sum(x => x.BaseAmount);
						// Inflows keep only negative sums and outflows only positive ones, and
						// then the sign is dropped: a period sum of -150 shows 150 under Inflows
						// and 0 under Outflows, while 80 shows 0 and 80.
						if (i == 0 && amount > 0)
						{
							amount = 0m;
						}
						if (i == 1 && amount < 0)
						{
							amount = 0m;
						}
						if (amount < 0)
						{
							amount *= -1;
						}
						// Each cell links to this account's transactions for this period.
						row.Cells.Add(new Report.Cell()
						{
							Value = amount,
							HttpHandler = new CashSummaryTransactions()
							{
								FileID = FileID,
								Account = account.Key,
								From = report.Periods[j].From,
								To = report.Periods[j].To,
							},
						});
					}
					groupRow.Rows.Add(row);
				}
				viewModel.Rows.Add(groupRow);
			}

			// Transactions on cash accounts only, shared by the four rows below.
			Transaction[] cashTransactions = all.Where(x => cashAccounts.Contains(x.Key)).SelectMany(x => x.Transactions).ToArray();
			Report.Row netChangeRow = new Report.Row()
			{
				Name = Strings.NetIncreaseOrDecreaseInCashHeld,
				Emphasis = true,
			};
			for (int i = 0; i < report.Periods.Length; i++)
			{
				// Net change keeps its sign, so a fall in cash shows as a negative amount.
				decimal amount = cashTransactions.Where(x => x.IsCashTransaction && !x.IsOpeningBalance)
					.Where(x => x.Date >= report.Periods[i].From && x.Date <= report.Periods[i].To)
					.Sum(x => x.BaseAmount);
				netChangeRow.Cells.Add(new Report.Cell()
				{
					Value = amount,
				});
			}
			viewModel.Rows.Add(netChangeRow);

			Report.Row openingRow = new Report.Row()
			{
				Name = Strings.CashAtTheBeginningOfThePeriod,
			};
			for (int i = 0; i < report.Periods.Length; i++)
			{
				// Opening cash counts everything dated before the period start plus every
				// opening-balance entry, whatever its date.
				decimal amount = cashTransactions.Where(x => x.Date < report.Periods[i].From || x.IsOpeningBalance)
					.Sum(x => x.BaseAmount);
				openingRow.Cells.Add(new Report.Cell()
				{
					Value = amount,
				});
			}
			viewModel.Rows.Add(openingRow);

			Report.Row gainsRow = new Report.Row()
			{
				Name = Strings.CurrencyGainsLosses,
			};
			for (int i = 0; i < report.Periods.Length; i++)
			{
				// Non-cash entries on cash accounts within the period, which this row labels as
				// currency gains or losses.
				decimal amount = cashTransactions.Where(x => !x.IsCashTransaction && !x.IsOpeningBalance)
					.Where(x => x.Date >= report.Periods[i].From && x.Date <= report.Periods[i].To)
					.Sum(x => x.BaseAmount);
				gainsRow.Cells.Add(new Report.Cell()
				{
					Value = amount,
				});
			}
			viewModel.Rows.Add(gainsRow);

			Report.Row closingRow = new Report.Row()
			{
				Name = Strings.CashAtTheEndOfThePeriod,
				Emphasis = true,
			};
			for (int i = 0; i < report.Periods.Length; i++)
			{
				// Closing cash sums every cash-account entry up to the period end, computed
				// directly rather than by adding the rows above.
				decimal amount = cashTransactions.Where(x => x.Date <= report.Periods[i].To)
					.Sum(x => x.BaseAmount);
				closingRow.Cells.Add(new Report.Cell()
				{
					Value = amount,
				});
			}
			viewModel.Rows.Add(closingRow);
			viewModel.Footer = report.Footer;

			return viewModel;
		}
	}
}
