using ManagerServer.Extensions;
namespace ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts;

using System.Linq;
using System.Net;
using HttpFramework;
using ManagerServer.Globalization;
using Manager.Model;
using GeneralLedger = Manager.Query.GeneralLedger.GeneralLedger;

/// <summary>
/// The business's bank and cash accounts (those given to a user with limited access) with their balances in the ledger, each kind under the title of its own list
/// (converting an account from one kind into the other comes back here).
/// </summary>
internal sealed class BankAndCashAccounts : BusinessTemplate
{
    internal override string GetTitle() => Strings.BankAccounts + " / " + Strings.CashAccounts;

    protected override void InnerGet2()
    {
        foreach (var (title, list, accounts, control) in new (string, HttpHandler, Manager.Model.Object[], System.Guid)[]
        {
            (Strings.BankAccounts, new BankAccounts.BankAccounts { FileID = BusinessKey }, this.GetBankAccountsAfterUserPermissions().OrderBy(x => x.Name).ToArray(), GeneralLedger.CashAtBank),
            (Strings.CashAccounts, new CashAccounts.CashAccounts { FileID = BusinessKey }, this.GetCashAccountsAfterUserPermissions().OrderBy(x => x.Name).ToArray(), GeneralLedger.CashOnHand),
        })
        {
            var balances = GeneralLedger.GetSubaccountBalances(Objects, BusinessKey, control);
            using (Div(style: "margin: 15px 0 5px; font-weight: bold"))
            using (A(list.ToUrl()))
                Write(WebUtility.HtmlEncode(title));
            using (Table(@class: "bg-white border border-neutral-300", style: "min-width: 400px"))
                foreach (var account in accounts)
                    using (Tr())
                    {
                        using (Td(style: "padding: 6px"))
                            Write(WebUtility.HtmlEncode(account.ToString()));
                        using (Td(style: "padding: 6px; text-align: right"))
                            Write(balances.GetValueOrDefault(account.Key).ToNumberString());
                    }
        }
    }
}
