/*
 * Lists saved investment revaluation worksheets with automatic rows, supplying the new-report
 * button label and the date and description columns.
 */
using FastMember;
using NakedObjects;
using ManagerServer.Globalization;
using Manager.Model;
using ProtoBuf;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentRevaluationWorksheet;

[ProtoContract]
internal sealed class InvestmentRevaluationWorksheetList : NakedObjectsWithAutomaticRows<Model.InvestmentRevaluationWorksheet>
{
    protected override void OnGetNewButton()
    {
        Write(Strings.NewReport);
    }

    /// <summary>
    /// Each column getter maps the row array to an equal-length array in the same order, so values
    /// line up with rows.
    /// </summary>
    [Default]
    [Center]
    [MinWidth]
    public DateTime[] GetDate(Model.InvestmentRevaluationWorksheet[] rows) => rows.Select(x => x.Date).ToArray();

    [Default]
    public string[] GetDescription(Model.InvestmentRevaluationWorksheet[] rows) => rows.Select(x => string.Empty).ToArray();
}
