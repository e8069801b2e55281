/*
 * Supplies the transactions behind a statement of changes in capital accounts, limited to one
 * period. It takes accrual-basis transactions on the capital accounts control account dated From
 * to To inclusive, but not of type CapitalAccount. It then narrows them by Member and
 * MemberAccount when given.
 */
using Manager;
using Manager.Extensions;
using Manager.Model;
using Manager.Model.Enums;
using System;
using System.CodeDom.Compiler;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.StatementOfChangesInCapitalAccounts
{
	internal sealed class StatementOfChangesInCapitalAccountTransactions : TransactionViewer
	{
		public DateTime From;

		public DateTime To;

		public Guid? Member;

		public Guid? MemberAccount;

		protected override Transaction[] GetTransactions()
		{
			var transactions = Extensions.Transactions.GetTransactions(this, AccountingBasis.Accrual).Where((Transaction x) => x.Type != TransactionType.CapitalAccount && x.Account == ChartOfAccounts.CapitalAccounts && x.Date >= From && x.Date <= To).ToArray();
			// The filters stack, so with both set a transaction must match the member and the
			// member account.
			if (Member.HasValue)
			{
				transactions = transactions.Where((Transaction x) => x.Member == Member).ToArray();
			}
			if (MemberAccount.HasValue)
			{
				transactions = transactions.Where((Transaction x) => x.MemberAccount == MemberAccount).ToArray();
			}
			return transactions;
		}
	}
}
