using System;
using System.Collections.Generic;
using System.Linq;

namespace Manager.Model
{
    /// <summary>A dated set of exchange rates: how many units of each foreign currency equal one unit
    /// of the base currency from that date on.</summary>
    public sealed class ExchangeRates : Object
    {
        public sealed class ExchangeRate
        {
            public Guid Currency;
            public decimal? Rate;
        }

        public DateTime Date;
        public ExchangeRate[] Rates;
    }

    /// <summary>The rate one transaction's amounts are converted at into the currency of one account it posts to: one unit of
    /// the transaction's currency is ExchangeRate of the account's (the transaction exchange rate form sets it).</summary>
    public sealed class TransactionExchangeRate : Object
    {
        public Guid Transaction;
        public Guid Account;
        public decimal ExchangeRate;
    }

    /// <summary>One rate of a dated set (ExchangeRates, where the exchange rate pages keep them) as the worksheets read it:
    /// units of the currency to one of the base currency, so a balance is divided by it (inverse).</summary>
    public sealed class ExchangeRate
    {
        public DateTime Date;
        public Guid? Currency;
        public decimal ExchangeRateValue;
        public bool ExchangeRateIsInverse;
    }

    public static class ExchangeRateExtensions
    {
        /// <summary>The rates the business's dated sets give, one for each currency a set quotes.</summary>
        public static IEnumerable<ExchangeRate> GetExchangeRates(this IEnumerable<Object> objects) =>
            objects.OfType<ExchangeRates>().SelectMany(x => (x.Rates ?? new ExchangeRates.ExchangeRate[0]).Where(r => r != null && r.Rate != null)
                .Select(r => new ExchangeRate { Date = x.Date, Currency = r.Currency, ExchangeRateValue = r.Rate.Value, ExchangeRateIsInverse = true }));
    }
}
