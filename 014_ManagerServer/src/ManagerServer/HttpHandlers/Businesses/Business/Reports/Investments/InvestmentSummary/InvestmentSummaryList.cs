/*
 * Lists saved investment summary reports oldest first, as a table with date and description
 * columns and a new-report button; each row links to the report's edit form and its view by key.
 */
using FastMember;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ProtoBuf;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentSummary;

[ProtoContract]
internal sealed class InvestmentSummaryList : Table
{
    protected override string GetTitle() => Strings.InvestmentSummary;

    /// <summary>
    /// Column order must match the cell order built in GetRows: date first, then description.
    /// </summary>
    protected override Column[] GetColumns() =>
    [
        new Column("date") { Name = Strings.Date, Type = typeof(DateTime) },
        new Column("description")
        {
            Name = Strings.Description,
            Type = typeof(string)
        },
    ];

    protected override TitleButton[] GetPrimaryButtons() =>
    [
        new TitleButton
        {
            Name = Strings.NewReport, HttpHandler = new InvestmentSummaryForm { FileID = FileID }
        }
    ];

    protected override IEnumerable<Row> GetRows()
    {
        // Reports are read from the file's data on each call and ordered by Date; OrderBy is
        // stable, so ties keep their stored order.
        var reports = ApplicationData.Get(FileID).OfType<Model.InvestmentSummary>().OrderBy(x => x.Date).ToArray();
        var rows = new List<Row>();
        foreach (var report in reports)
        {
            rows.Add(
                new Row
                {
                    Edit = new InvestmentSummaryForm { FileID = FileID, Key = report.Key },
                    View = new InvestmentSummaryView { FileID = FileID, Key = report.Key },
                    Cells =
                    [
                        new Cell { Value = report.Date }, new Cell { Value = report.Description }
                    ]
                });
        }
        return rows;
    }
}
