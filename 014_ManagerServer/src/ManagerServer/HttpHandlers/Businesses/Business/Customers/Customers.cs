using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
    /// <summary>The customers of the business with what each owes (the ledger's accounts receivable).</summary>
    public sealed class Customers : Table
    {
        protected override string GetTitle() => Strings.Customers;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewCustomer, HttpHandler = new CustomerForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override TitleButton[] GetFooterButtons() => new[]
        {
            new TitleButton { Name = Strings.Import, HttpHandler = new ImportCustomers { FileID = FileID } },
        };

        protected override Column[] GetColumns() => new[]
        {
            new Column { Name = Strings.Code, IsOptional = true },
            new Column { Name = Strings.Name },
            new Column { Name = Strings.BalanceDue, Type = typeof(decimal), Sum = true },
        };

        protected override IEnumerable<Row> GetRows()
        {
            var objects = Objects.Get(FileID.Value);
            var balances = GeneralLedger.GetSubaccountBalances(Objects, FileID.Value, GeneralLedger.AccountsReceivable);
            var referrer = ToReferrer();
            return objects.OfType<Customer>().Where(o => !o.IsFormDefault()).OrderBy(x => x.Name).Select(x => new Row
            {
                Edit = new CustomerForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                View = new CustomerView { FileID = System.Text.Encoding.UTF8.GetBytes(FileID.Value.ToString("N")), Key = x.Key },
                Cells = new[]
                {
                    new Cell { Value = x.Code },
                    new Cell { Value = x.Name },
                    new Cell { Value = balances.TryGetValue(x.Key, out var b) ? b : 0m },
                },
            }).ToArray();
        }
    }
}
