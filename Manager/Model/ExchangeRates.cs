using System;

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
}
