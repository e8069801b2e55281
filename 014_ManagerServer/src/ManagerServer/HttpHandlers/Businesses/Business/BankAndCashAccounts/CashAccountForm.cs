/*
 * An empty sealed form class that applies the shared NakedVueForm behaviour to CashAccount.
 */
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts
{
    internal sealed class CashAccountForm : NakedVueForm<CashAccount>
    {
    }
}
