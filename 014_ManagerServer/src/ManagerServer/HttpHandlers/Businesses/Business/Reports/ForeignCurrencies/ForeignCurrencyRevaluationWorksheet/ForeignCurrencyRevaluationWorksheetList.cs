using ManagerServer.Globalization;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

/// <summary>The foreign currency revaluation worksheets, by date.</summary>
internal sealed class ForeignCurrencyRevaluationWorksheetList : NakedObjectsWithAutomaticRows<Model.ForeignCurrencyRevaluationWorksheet>
{
    protected override void OnGetNewButton() => Write(Strings.NewReport);

    [NakedObjects.Default, NakedObjects.Center, NakedObjects.MinWidth]
    public DateTime[] GetDate(Model.ForeignCurrencyRevaluationWorksheet[] rows) => rows.Select(x => x.Date).ToArray();
}
