/*
 * Lists currency revaluation entries posted to one general ledger account on or before Date;
 * base-amount display is left to the base class.
 */
using FastMember;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

[ProtoContract]
internal sealed class ForeignCurrencyRevaluationWorksheetCurrencyRevaluationTransactions : TransactionViewer
{
    [ProtoMember(1)]
    public DateTime Date;

    [ProtoMember(2)]
    public Guid GeneralLedgerAccount;

    /// <summary>
    /// Non-revaluation entries are filtered out before the account key is read.
    /// </summary>
    protected override IEnumerable<GeneralLedgerTransaction> GetTransactions() =>
        new GeneralLedger(FileID).Where(x => x.Transaction is CurrencyRevaluation)
                                 .Where(x => x.GeneralLedgerAccount.Key == GeneralLedgerAccount)
                                 .Where(x => x.Date <= Date);
}
