/*
 * Deletes every reconciliation balance in the current file whose account equals BankAccount, then
 * replies "Done".
 */
using System;
using System.Linq;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAccounts.BankReconciliation
{
	internal sealed class ClearBankReconciliationBalances : HtmlResource
	{
		public Guid BankAccount;

		public override void Get ()
		{
			foreach (var balance in (from x in Objects.Get(FileID.Value).OfType<AccountReconciliationBalance>()
			                         where x.Account == BankAccount
			                         select x).ToArray()) {
				Objects.Remove(FileID.Value, balance.Key);
			}
			Write("Done");
		}
	}
}
