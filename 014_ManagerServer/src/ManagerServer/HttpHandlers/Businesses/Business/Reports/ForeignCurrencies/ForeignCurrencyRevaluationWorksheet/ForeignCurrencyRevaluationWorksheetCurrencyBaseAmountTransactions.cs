/*
 * Lists general ledger entries in accounts of one currency up to Date, always showing base
 * amounts, for tracing a currency's base-amount balance.
 */
using FastMember;
using Manager.Model;
using Manager.Query.GeneralLedger;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

[ProtoContract]
internal sealed class ForeignCurrencyRevaluationWorksheetCurrencyBaseAmountTransactions : TransactionViewer
{
    [ProtoMember(1)]
    public DateTime Date;

    [ProtoMember(2)]
    public Guid Currency;

    protected override bool ShowBaseAmount() => true;

    protected override IEnumerable<GeneralLedgerTransaction> GetTransactions() =>
        new GeneralLedger(FileID).Where(x => x.AccountCurrency.Key == Currency)
                                 .Where(
                                     x => x.Transaction is not CurrencyRevaluation ||
                                          x.ForeignExchangeRevaluationCurrency?.Key == Currency)
                                 .Where(x => x.Date <= Date);
}
