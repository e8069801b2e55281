/*
 * Edits one set of exchange rates for a date. PreGet fills a default date for new records and
 * reshapes Rates into one entry per active foreign currency, ordered by currency code. InnerGet
 * then renders a date input and, when a base currency exists, one input per Rates entry, each read
 * as one unit of the base currency equals Rate units of that currency.
 */
using HttpFramework;
using HttpFramework.Html;
using ManagerServer.Extensions;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using static Manager.Model.Master.Currencies;
using Manager.Query;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ExchangeRates
{
    internal sealed class ExchangeRateForm : Form<Manager.Model.ExchangeRates>
    {
        /// <summary>
        /// Date to prefill when creating a new record, such as the minimum-date row in the
        /// ExchangeRates table. It is ignored for existing records, and when null today's date is
        /// used instead.
        /// </summary>
        public DateTime? Date;

        protected override string Text
        {
            get { return Strings.ExchangeRates; }
        }

        protected override void PreGet(Manager.Model.ExchangeRates o)
        {
            if (o.Key == Guid.Empty)
            {
                o.Date = this.Date ?? DateTimeWithTimeZone.Today;
            }

            var baseCurrency = this.GetBaseCurrency();
            var currencies = Manager.Query.Currencies.GetActiveForeignCurrencies(this.Objects, this.FileID.Value)
                .OrderBy(x => x.Code).ToArray();

            if (baseCurrency == null || currencies.Length == 0)
            {
                o.Rates = new Manager.Model.ExchangeRates.ExchangeRate[0];
            }
            else
            {
                // Remove currencies with non-existing rates
                var rates = (o.Rates ?? new Manager.Model.ExchangeRates.ExchangeRate[0])
                    .Where(x => x.Rate.HasValue).ToDictionary(x => x.Currency, x => x.Rate.Value);
                // Rates is rebuilt from the sorted active currency list rather than from what was
                // stored, so its length and order match that list. For example, active EUR and USD
                // with stored USD 1.1 and GBP 0.8 gives [EUR with no rate, USD 1.1], and GBP is
                // dropped. ToDictionary above throws if two stored rates share a currency.
                o.Rates = new Manager.Model.ExchangeRates.ExchangeRate[currencies.Length];
                for (var i = 0; i < currencies.Length; i++)
                {
                    var currency = currencies[i];
                    o.Rates[i] = new Manager.Model.ExchangeRates.ExchangeRate();
                    o.Rates[i].Currency = currency.Key;
                    if (rates.ContainsKey(currency.Key))
                    {
                        o.Rates[i].Rate = rates[currency.Key];
                    }
                }
            }
        }

        protected override void InnerGet()
        {
            using (this.Div(@class: "form-group"))
            {
                using (this.Label())
                {
                    this.Write(Strings.Date);
                }
                using (this.Div(@class: "controls"))
                {
                    this.InputDate("Date", null);
                }
            }

            var baseCurrency = this.GetBaseCurrency();
            // Without a base currency no rate inputs are rendered, and PreGet has already set
            // Rates to an empty array in that case.
            if (baseCurrency != null)
            {
                using (this.Div(@class: "form-group", style: "width: 300px"))
                {
                    using (this.Label())
                    {
                        this.Write(Strings.ExchangeRates);
                    }
                    using (this.Div(@class: null, bind: "foreach: Rates"))
                    {
                        using (this.Div(@class: "controls", style: "margin-bottom: 5px"))
                        {
                            using (this.Div(@class: "input-group input-group-sm", style: "padding: 0px"))
                            {
                                using (this.Span(@class: "input-group-addon"))
                                {
                                    this.Write("1 " + baseCurrency.Code + " =");
                                }
                                this.InputText(@class: "form-control", style: "text-align: right", bind: "value: Rate", required: true);
                                // Left empty on the server; its text is filled on the client from
                                // the entry's Currency binding.
                                using (this.Span(@class: "input-group-addon", bind: "text: Currency().currency"))
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
