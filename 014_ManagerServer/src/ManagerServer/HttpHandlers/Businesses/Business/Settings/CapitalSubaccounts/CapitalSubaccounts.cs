using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalAccounts;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalSubaccounts
{
    /// <summary>The settings' capital subaccounts, each leading to its form (MemberSubAccountForm).</summary>
    [NamespaceEntry]
    sealed class CapitalSubaccounts : Table
    {
        protected override string GetTitle() => Globalization.Strings.CapitalSubaccounts;

        protected override TitleButton[] GetPrimaryButtons() => new[] { new TitleButton { Name = Globalization.Strings.Create, HttpHandler = new MemberSubAccountForm { FileID = FileID, Referrer = ToReferrer() } } };

        protected override Column[] GetColumns() => new[] { new Column { Name = Globalization.Strings.Name } };

        protected override IEnumerable<Row> GetRows() =>
            Objects.Get(FileID.Value).OfType<CapitalSubaccount>().OrderBy(x => x.Name).Select(x => new Row
            {
                Edit = new MemberSubAccountForm { FileID = FileID, Key = x.Key, Referrer = ToReferrer() },
                Cells = new[] { new Cell { Value = x.Name } },
            });
    }
}
