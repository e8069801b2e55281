/*
 * Drill-down listing, up to Date, of the investment revaluation entries already booked against one
 * investment's control account, behind the worksheet's accounted realized gain cell.
 */
using FastMember;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.Investments.InvestmentRevaluationWorksheet;

[ProtoContract]
internal sealed class InvestmentRevaluationWorksheetAccountedRealizedGainsTransactions : TransactionViewer
{
    [ProtoMember(1)]
    public DateTime Date;

    [ProtoMember(2)]
    public Guid Investment;

    /// <summary>
    /// Account, investment and type are tested together; the date cutoff includes Date itself.
    /// </summary>
    protected override IEnumerable<GeneralLedgerTransaction> GetTransactions() =>
        new GeneralLedger(FileID).Where(
            x =>
                x.GeneralLedgerAccount.IsControlAccountForInvestments && x.Investment.Key == Investment &&
                x.Transaction is InvestmentRevaluation).Where(x => x.Date <= Date);
}
