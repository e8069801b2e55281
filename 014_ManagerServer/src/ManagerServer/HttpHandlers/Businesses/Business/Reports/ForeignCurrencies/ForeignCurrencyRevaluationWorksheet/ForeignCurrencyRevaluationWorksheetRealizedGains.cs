using Manager.Query.GeneralLedger;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet;

/// <summary>
/// The postings in a currency up to the date (currency revaluations left out) at the base amounts the worksheet values
/// them at: their own, but on a day taking the balance towards zero, the day's amount at the average rate of the balance
/// before it (each posting at that rate, the day's rounding on its last).
/// </summary>
internal sealed class ForeignCurrencyRevaluationWorksheetRealizedGains : TransactionViewer
{
    public DateTime Date;

    public Guid Currency;

    protected override bool ShowBaseAmount() => true;

    protected override IEnumerable<GeneralLedgerTransaction> GetTransactions()
    {
        var baseCurrency = ApplicationData.Get(FileID).Single<BaseCurrency>();
        var days = new GeneralLedger(FileID).Where(x => x.Date <= Date && x.AccountCurrency.Key == Currency && x.Transaction is not CurrencyRevaluation).GroupBy(x => x.Date).OrderBy(x => x.Key);
        decimal balance = 0, baseBalance = 0;
        foreach (var day in days.Select(x => x.ToArray()))
        {
            var amount = day.Sum(x => x.AccountAmount);
            if (balance != 0 && amount != 0 && Math.Sign(balance) != Math.Sign(amount))
            {
                var rate = baseBalance / balance;
                var applied = baseCurrency.Round(amount * rate);
                for (var i = 0; i < day.Length; i++)
                    day[i].BaseAmount = i < day.Length - 1 ? baseCurrency.Round(day[i].AccountAmount * rate) : applied - day.Take(i).Sum(x => x.BaseAmount);
            }
            baseBalance += day.Sum(x => x.BaseAmount);
            balance += amount;
            foreach (var posting in day)
                yield return posting;
        }
    }
}
