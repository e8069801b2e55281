using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business.BankAndCashAccounts;

namespace ManagerServer.HttpHandlers.Businesses.Business.CashAccounts
{
    /// <summary>
    /// The cash accounts a user may see, each with its balance (starting balance, receipts less payments); the page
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
            var transactions = Manager.Query.CashTransactions.GetCashTransactions(Objects, FileID.Value);
            return this.GetCashAccountsAfterUserPermissions().OrderBy(x => x.ToString()).Select(x => new Row
            {
                Edit = new CashAccountForm { FileID = FileID, Key = x.Key, Referrer = ToReferrer() },
                Inactive = x.Inactive,
                Cells = new[] { new Cell { Value = x.Code }, new Cell { Value = x.Name }, new Cell { Value = x.StartingBalance + transactions.Where(y => y.Account == x.Key).Sum(y => y.Amount) } },
            }).ToArray();
        }
    }
}
