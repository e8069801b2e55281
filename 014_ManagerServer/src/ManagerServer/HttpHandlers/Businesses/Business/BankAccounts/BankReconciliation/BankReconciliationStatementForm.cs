/*
 * Renders the edit form for a bank reconciliation statement. For a new statement (no Key), PreGet
 * presets today's date and the bank account supplied by the caller. InnerGet then draws a single
 * date input bound to Date.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using HttpFramework.Html;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankReconciliation
{
	internal sealed class BankReconciliationStatementForm : Form<BankReconciliationStatement>
	{
		public Guid? BankAccount;

		protected override string Text
		{
			get { return Strings.BankReconciliation; }
		}

		protected override void PreGet(BankReconciliationStatement o)
		{
			if (!Key.HasValue) 
			{
				o.Date = DateTimeWithTimeZone.Today;
				// BankAccount.Value throws if this is unset. The list's new button sets it, while
				// edit rows pass a Key instead, so this line never runs for them.
				o.BankAccount = BankAccount.Value;
			}
		}

		protected override void InnerGet()
		{
			using(Div(@class: "form-group")) 
			{
				using(Label()) 
				{
					Write(Strings.Date);
				}

				using (Div(@class: "controls"))
				{
					InputDate(nameof(BankReconciliationStatement.Date));
				}
			}
		}
	}
}
