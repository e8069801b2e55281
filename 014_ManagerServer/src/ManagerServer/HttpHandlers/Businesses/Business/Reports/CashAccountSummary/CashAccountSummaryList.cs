/*
 * Lists every stored cash account summary report that the current user may see, one row per
 * report, with edit and view links. Each row shows the first period's start and end dates and the
 * cash account's name with code. Reports are read from the business's ApplicationData and sorted
 * by their first period's start date.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Obsolete;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using static ManagerServer.HttpHandlers.Businesses.Business.Reports.Report2;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashAccountSummary
{
    sealed class CashAccountSummaryList : Table
    {
        protected override string GetTitle() { return Strings.CashAccountSummary; }
        protected override Column[] GetColumns()
        {
            return new Column[]
            {
                new Column("from"){Name = Strings.FromDate, Type = typeof(DateTime)},
                new Column("to"){Name = Strings.ToDate, Type = typeof(DateTime)},
                new Column("cashAccount"){Name = Strings.CashAccount, Type = typeof(string)}
            };
        }
        protected override TitleButton[] GetPrimaryButtons() { return new TitleButton[] { new TitleButton() { Name = Strings.NewReport, HttpHandler = new CashAccountSummaryForm() { FileID = this.FileID } } }; }
        protected override IEnumerable<Row> GetRows()
        {
            // The account lookup is built once so each row can resolve its name without scanning
            // the data again.
            Dictionary<Guid, Manager.Model.CashAccount> cashAccounts = ApplicationData.Get(this.FileID).OfType<Manager.Model.CashAccount>().ToDictionary(x => x.Key);
            // These are the cash accounts the user is limited to; an empty array means no limit.
            Guid[] filter = this.GetCurrentUserPermissions(this.FileID).GetBankCashAccounts();

            var rows = new List<Row>();
            // A report with null Periods sorts with a null key, and the default comparer puts
            // nulls before any date.
            foreach (Manager.Model.CashAccountSummary report in ApplicationData.Get(this.FileID).OfType<Manager.Model.CashAccountSummary>().OrderBy(x => x.Periods?[0].FromDate))
            {
                // A report passes if the user has no account limit, if the report names no cash
                // account, or if its account is among the permitted ones.
                if (filter.Length == 0 || !report.CashAccount.HasValue || filter.Contains(report.CashAccount.Value))
                    rows.Add(new Row()
                    {
                        Edit = new CashAccountSummaryForm() { FileID = this.FileID, Key = report.Key },
                        View = new CashAccountSummaryView() { FileID = this.FileID, Key = report.Key },
                        Cells = new Cell[]
                        {
                            new Cell(){Value = report.Periods?[0].FromDate},
                            new Cell(){Value = report.Periods?[0].ToDate},
                            new Cell(){Value = report.CashAccount.HasValue && cashAccounts.ContainsKey(report.CashAccount.Value) ? cashAccounts[report.CashAccount.Value].NameWithCode : null},
                        }
                    });
            }
            return rows;
        }
    }
}
