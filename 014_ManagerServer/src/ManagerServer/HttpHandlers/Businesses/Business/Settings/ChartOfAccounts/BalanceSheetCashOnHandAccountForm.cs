/*
 * Edit form for the balance sheet cash-on-hand account, with no behaviour of its own.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ChartOfAccounts
{
	sealed class BalanceSheetCashOnHandAccountForm : NakedVueForm<BalanceSheetCashOnHandAccount>
	{
	}
}
