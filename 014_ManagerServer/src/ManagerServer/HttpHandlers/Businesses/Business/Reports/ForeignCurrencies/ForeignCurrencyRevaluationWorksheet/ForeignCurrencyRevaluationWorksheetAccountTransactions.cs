/*
 * Lists general ledger entries for one account and one sub-account dated on or before Date, with
 * the base-amount column shown or hidden by the BaseAmounts flag.
 */
using FastMember;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

[ProtoContract]
internal sealed class ForeignCurrencyRevaluationWorksheetAccountTransactions : TransactionViewer
{
    [ProtoMember(1)]
    public DateTime Date;

    [ProtoMember(2)]
    public Guid GeneralLedgerAccount;

    [ProtoMember(3)]
    public Guid SubAccount;

    [ProtoMember(4)]
    public bool BaseAmounts;

    protected override bool ShowBaseAmount() => BaseAmounts;

    /// <summary>
    /// An entry dated exactly on Date passes, and the sub-account must match exactly.
    /// </summary>
    protected override IEnumerable<GeneralLedgerTransaction> GetTransactions() =>
        new GeneralLedger(FileID).Where(x => x.GeneralLedgerAccount.Key == GeneralLedgerAccount)
                                 .Where(x => x.SubAccount == SubAccount)
                                 .Where(x => x.Date <= Date);
}
