using ManagerServer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Suppliers
{
    /// <summary>The suppliers of the business with what the business owes each (the ledger's accounts payable).</summary>
    public sealed class Suppliers : Table
    {
        protected override string GetTitle() => Strings.Suppliers;

        protected override TitleButton[] GetPrimaryButtons() => new[]
        {
            new TitleButton { Name = Strings.NewSupplier, HttpHandler = new SupplierForm { FileID = FileID, Referrer = ToReferrer() } },
        };

        protected override TitleButton[] GetFooterButtons() => new[]
        {
            new TitleButton { Name = Strings.Import, HttpHandler = new ImportSuppliers { FileID = FileID } },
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
            var balances = GeneralLedger.GetSubaccountBalances(Objects, FileID.Value, GeneralLedger.AccountsPayable);
            var referrer = ToReferrer();
            return objects.OfType<Supplier>().Where(o => !o.IsFormDefault()).OrderBy(x => x.Name).Select(x => new Row
            {
                Edit = new SupplierForm { FileID = FileID, Key = x.Key, Referrer = referrer },
                View = new SupplierView { FileID = System.Text.Encoding.UTF8.GetBytes(FileID.Value.ToString("N")), Key = x.Key },
                Cells = new[]
                {
                    new Cell { Value = x.Code },
                    new Cell { Value = x.Name },
                    new Cell { Value = balances.TryGetValue(x.Key, out var b) ? -b : 0m },
                },
            }).ToArray();
        }
    }
}
