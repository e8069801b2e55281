/*
 * Gives the rate of a currency on a date relative to a base currency. The constructor seeds each
 * currency in Currencies.All with a default rate effective from DateTime.MinValue, rebased on the
 * base currency. It then appends dated source rates in ascending date order. Get takes the latest
 * entry on or before the date and memoizes it per currency and date. Without a base currency,
 * every lookup returns 1.
 */
using Manager.Model;
using Model = Manager.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.Extensions
{
	public sealed class ExchangeRatesProvider
	{
		/// <summary>
		/// Memo of currency, then date, then rate; filled lazily by Get and never cleared.
		/// </summary>
		private Dictionary<Guid, Dictionary<DateTime, decimal>> cache = new Dictionary<Guid, Dictionary<DateTime, decimal>>();
		private Model.Master.Currencies.Currency baseCurrency;
		private Dictionary<Guid, List<Tuple<DateTime, decimal>>> exchangeRates = new Dictionary<Guid, List<Tuple<DateTime, decimal>>>();
		public ExchangeRatesProvider(Model.Master.Currencies.Currency baseCurrency, Model.ExchangeRates[] source)
		{
			this.baseCurrency = baseCurrency;
			if (baseCurrency != null)
			{
				foreach (var item in Model.Master.Currencies.All)
				{
					exchangeRates.Add(item.Key, new List<Tuple<DateTime, decimal>>());
					var exchangeRate = item.ExchangeRate;
					// For example, a currency rate of 2 with a base rate of 0.5 gives 4.0, rounded
					// to four decimals; a base rate of 1 skips the division.
					if (baseCurrency.ExchangeRate != 1)
						exchangeRate = Math.Round(exchangeRate / baseCurrency.ExchangeRate, 4);
					exchangeRates[item.Key].Add(new Tuple<DateTime, decimal>(DateTime.MinValue, exchangeRate));
				}

				// Sorting by date keeps each list ascending, which the Last lookup in Get relies
				// on; source rates are appended as given, not rebased.
				foreach (var item in source.OrderBy(x => x.Date))
				{
					if (item.Rates != null)
						foreach (var rate in item.Rates)
						{
							if (rate.Rate.HasValue)
								exchangeRates[rate.Currency].Add(new Tuple<DateTime, decimal>(item.Date, rate.Rate.Value));
						}
				}
			}
		}

		public decimal Get(Guid? currency, DateTime date)
		{
			if (baseCurrency == null)
				return 1;
			if (!currency.HasValue)
				return 1;
			if (baseCurrency.Key == currency.Value)
				return 1;

			if (!cache.ContainsKey(currency.Value))
				cache.Add(currency.Value, new Dictionary<DateTime, decimal>());

			if (!cache[currency.Value].ContainsKey(date))
			{
				// The MinValue seed means any date finds an entry for a seeded currency.
				var exchangeRate = exchangeRates[currency.Value].Last(x => x.Item1 <= date).Item2;
				cache[currency.Value].Add(date, exchangeRate);
			}

			return cache[currency.Value][date];
		}
	}
}
