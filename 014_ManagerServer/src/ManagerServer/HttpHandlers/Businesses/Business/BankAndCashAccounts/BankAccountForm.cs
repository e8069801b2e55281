/*
 * An empty sealed form class that applies the shared NakedVueForm behaviour to BankAccount.
 */
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts
{
    internal sealed class BankAccountForm : NakedVueForm<BankAccount>
    {
    }
}
