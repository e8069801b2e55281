/*
 * Lists entries in accounts of one currency up to Date, leaving out every currency revaluation
 * entry, so only the currency movements themselves appear.
 */
using FastMember;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

[ProtoContract]
internal sealed class ForeignCurrencyRevaluationWorksheetCurrencyTransactions : TransactionViewer
{
    [ProtoMember(1)]
    public DateTime Date;

    [ProtoMember(2)]
    public Guid Currency;

    /// <summary>
    /// Unlike the base-amount variant, matching revaluations are excluded here as well.
    /// </summary>
    protected override IEnumerable<GeneralLedgerTransaction> GetTransactions() =>
        new GeneralLedger(FileID).Where(x => x.AccountCurrency.Key == Currency)
                                 .Where(x => x.Transaction is not CurrencyRevaluation)
                                 .Where(x => x.Date <= Date);
}
