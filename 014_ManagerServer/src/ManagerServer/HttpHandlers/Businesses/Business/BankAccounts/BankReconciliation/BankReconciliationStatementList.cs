/*
 * Lists the reconciliation statements of one bank account, newest first, under a breadcrumb back
 * to the account list. Each row's status compares the statement date with the reconciliation items
 * that BankReconciliations computes for this handler. Each row links to this statement form for
 * editing and to BankReconciliationTransactions for viewing. The title button opens the same form
 * in create mode, carrying the account key.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using HttpFramework.Html;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankReconciliation
{

	internal sealed class BankReconciliationStatementList : Table
	{
		public Guid BankAccount;

		protected override void PreGet()
		{
			using (Ol(@class: "breadcrumb"))
			{
				using(Li())
				{
					using (A(new BankAccounts() { FileID = FileID }.ToUrl()))
					{
						Write(Strings.BankAccounts);
					}
				}

				using(Li(@class: "active"))
				{
					// Single throws if no bank account in the file has this key.
					Write(Objects.Get(FileID.Value).OfType<BankAccount>().Single(x => x.Key == BankAccount).Name);
				}
			}
		}

		protected override string GetTitle()
		{
			return Strings.BankReconciliations;
		}

		protected override TitleButton[] GetPrimaryButtons()
		{
			return new TitleButton[] 
			{ 
				new TitleButton() 
				{ 
					Name = Strings.NewBankReconciliation, 
					HttpHandler = 
						new BankReconciliationStatementForm() 
						{ 
							FileID = FileID, 
							BankAccount = BankAccount,
							Referrer = ToReferrer() 
						} 
				} 
			};
		}

		protected override Column[] GetColumns() 
		{
			return new Column[] 
			{ 
				new Column() { Name = Strings.Date, Type = typeof(DateTime) },
				new Column() { Name = Strings.BankAccount },
				new Column() { Name = Strings.Status, Type = typeof(int) },
			};
		}

		protected override IEnumerable<Row> GetRows()
		{
			BankAccount bankAccount = Objects.Get(FileID.Value).OfType<BankAccount>().Single(x => x.Key == BankAccount);
			// Only statements of this account are taken, and they are already ordered by date
			// descending.
			BankReconciliationStatement[] bankReconciliationStatements = Objects.Get(FileID.Value).
				OfType<BankReconciliationStatement>().
				Where(x => x.BankAccount == BankAccount).
				OrderByDescending(x => x.Date).
				ToArray();
			// Items come from the shared reconciliation calculation, filtered to this account so
			// that the checks below ignore other accounts.
			var bankReconciliationItems = BankReconciliations.GetBankReconciliationItems(this).
				Where(x => x.BankAccountID == BankAccount).
				ToArray();

			List<Row> rows = new List<Row>();
			foreach (var bankReconciliationStatement in bankReconciliationStatements) 
			{
				// Every row starts as Not reconciled and is upgraded only when both checks below
				// pass.
				var label = new SpanLabel() { Text = Strings.NotReconciled, Style = SpanLabelStyle.Danger };
				// Items are matched to statements by closing-balance date, and SingleOrDefault
				// throws if two items share that date.
				var bankReconciliationItem = bankReconciliationItems.SingleOrDefault(x => x.ClosingBalanceDate == bankReconciliationStatement.Date);
				if (bankReconciliationItem != null && bankReconciliationItem.IsReconciled)
				{
					// Reconciliation is cumulative. With statements on 31 Jan and 28 Feb, a
					// reconciled February still shows Not reconciled while January is
					// unreconciled.
					if (bankReconciliationItems.Where(x => x.ClosingBalanceDate < bankReconciliationStatement.Date).All(x => x.IsReconciled))
					{
						label = new SpanLabel() { Text = Strings.Reconciled, Style = SpanLabelStyle.Success };
					}
				}

				rows.Add(new Row()
				{
					Edit = new BankReconciliationStatementForm() { FileID = FileID, Key = bankReconciliationStatement.Key, Referrer = ToReferrer() },
					View = bankAccount == null ? null : new BankReconciliationTransactions() { FileID = FileID, BankReconciliationStatement = bankReconciliationStatement.Key },
					Cells = new Cell[] { new Cell() { Value = bankReconciliationStatement.Date }, new Cell() { Value = bankAccount?.Name }, new Cell() { Value = label } },
				});
			}

			// Rows are ordered by date descending, with the account name as tie-breaker.
			return rows.OrderByDescending(x => x.Cells[0].Value).ThenBy(x => x.Cells[1].Value).ToArray();
		}
	}
}
