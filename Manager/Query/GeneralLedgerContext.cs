using System;
using System.Linq;
using Manager.Model;

namespace Manager.Query
{
    public static class Currencies
    {
        /// <summary>The foreign currencies of the business not marked inactive.</summary>
        public static ForeignCurrency[] GetActiveForeignCurrencies(ObjectStore objects, Guid fileId) =>
            objects.Get(fileId).OfType<ForeignCurrency>().Where(x => !x.Inactive).ToArray();

        /// <summary>The currencies amounts of a business (named by its file) are shown in.</summary>
        public static CurrencyProvider GetCurrencyProvider(byte[] fileId) => new CurrencyProvider { foreign = ApplicationData.Get(fileId).OfType<ForeignCurrency>().ToArray() };

        public sealed class CurrencyProvider
        {
            internal ForeignCurrency[] foreign;

            /// <summary>The currency of a key: the world list's, else the business's own foreign currency.</summary>
            public Model.Master.Currencies.Currency Get(Guid? key) => Model.Master.Currencies.Get(key) ?? foreign.Where(x => x.Key == key)
                .Select(x => new Model.Master.Currencies.Currency { Key = x.Key, Code = x.Code, Name = x.Name, Symbol = x.Symbol, DecimalPlaces = x.GetDecimalPlaces() }).FirstOrDefault();
        }
    }

    /// <summary>What the ledger needs besides the transactions: the exchange rates in force at a date.</summary>
    public sealed class GeneralLedgerContext
    {
        ForeignCurrency[] currencies;
        ExchangeRates[] rates;

        public static GeneralLedgerContext GetGeneralLedgerContext(ObjectStore objects, Guid fileId) => GetGeneralLedgerContext(objects.Get(fileId));

        public static GeneralLedgerContext GetGeneralLedgerContext(System.Collections.Generic.IEnumerable<Model.Object> objects)
        {
            var all = objects.ToArray();
            return new GeneralLedgerContext { currencies = all.OfType<ForeignCurrency>().ToArray(), rates = all.OfType<ExchangeRates>().OrderByDescending(x => x.Date).ToArray() };
        }

        /// <summary>The rate of the latest set dated on or before the date that quotes the currency;
        /// before any, the currency's starting exchange rate (null for a currency the business lacks).</summary>
        public decimal? GetExchangeRate(Guid currency, DateTime date) =>
            rates.Where(x => x.Date <= date).SelectMany(x => x.Rates ?? new ExchangeRates.ExchangeRate[0]).FirstOrDefault(x => x.Currency == currency && x.Rate != null)?.Rate
            ?? currencies.FirstOrDefault(x => x.Key == currency)?.StartingExchangeRate;
    }
}
