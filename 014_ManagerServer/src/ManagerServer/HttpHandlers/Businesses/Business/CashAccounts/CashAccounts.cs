using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts;

namespace ManagerServer.HttpHandlers.Businesses.Business.CashAccounts
{
    /// <summary>
    /// The cash accounts a user may see, each with its balance in the ledger (as the summary's cash on hand); the page
    /// converting a bank account into a cash account goes here. Written in the form of the bank accounts list.
    /// </summary>
    public sealed class CashAccounts : Table
    {
        protected override string GetTitle() => Strings.CashAccounts;

        protected override TitleButton[] GetPrimaryButtons() =>
            new[] { new TitleButton { Name = Strings.NewCashAccount, HttpHandler = new CashAccountForm { FileID = FileID, Referrer = ToReferrer() } } };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Code, IsOptional = true },
            new Column { Name = Strings.Name },
            new Column { Name = Strings.Balance, Type = typeof(decimal), Sum = true, IsBold = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var balances = Manager.Query.GeneralLedger.GeneralLedger.GetSubaccountBalances(Objects, FileID.Value, Manager.Query.GeneralLedger.GeneralLedger.CashOnHand);
            return this.GetCashAccountsAfterUserPermissions().OrderBy(x => x.ToString()).Select(x => new Row
            {
                Edit = new CashAccountForm { FileID = FileID, Key = x.Key, Referrer = ToReferrer() },
                Inactive = x.Inactive,
                Cells = new[] { new Cell { Value = x.Code }, new Cell { Value = x.Name }, new Cell { Value = balances.GetValueOrDefault(x.Key), HttpHandler = new CashAccountTransactions { FileID = FileID, CashAccount = x.Key } } },
            }).ToArray();
        }
    }
}
