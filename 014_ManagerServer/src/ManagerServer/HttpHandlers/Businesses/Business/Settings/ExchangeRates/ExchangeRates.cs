/*
 * Lists saved exchange-rate records as a table with a date column, one column per active foreign
 * currency sorted by code, and a blank trailing column. Rows run newest first, and each opens
 * ExchangeRateForm for editing. If no record has exactly the minimum transaction date, a further
 * row for that date is added, so a row for that date is always present.
 */
using HttpFramework;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using Manager.Model;
using static Manager.Model.Master.Currencies;
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.ExchangeRates
{
    [NamespaceEntry]
    internal sealed class ExchangeRates : Table
    {
        protected override string GetTitle()
        {
            return Strings.ExchangeRates;
        }

        protected override TitleButton[] GetPrimaryButtons()
        {
            return new TitleButton[]
            {
                new TitleButton { Name = Strings.NewExchangeRates, HttpHandler = new ExchangeRateForm { FileID = this.FileID, Referrer = this.ToReferrer() } }
            };
        }

        protected override Column[] GetColumns()
        {
            var columns = new List<Column> { new Column { Name = Strings.Date, Type = typeof(DateTime) } };
            foreach (var currency in Manager.Query.Currencies.GetActiveForeignCurrencies(this.Objects, this.FileID.Value).OrderBy(x => x.Code))
            {
                columns.Add(new Column { Name = currency.Code, Type = typeof(decimal) });
            }

            // Blank column matching the empty cell appended to every row in GetRows.
            columns.Add(new Column());
            return columns.ToArray();
        }

        protected override IEnumerable<Row> GetRows()
        {
            this.GetBaseCurrency();
            var minDate = this.GetMinTransactionDate();

            var context = GeneralLedgerContext.GetGeneralLedgerContext(this.Objects, this.FileID.Value);
            var currencies = Manager.Query.Currencies.GetActiveForeignCurrencies(this.Objects, this.FileID.Value);
            // Records dated before minDate are skipped. Cell values below come from the ledger
            // context's GetExchangeRate for each currency and date, not from the record's own
            // Rates array.
            var exchangeRates = this.Objects.Get(this.FileID.Value).OfType<Manager.Model.ExchangeRates>()
                .Where(x => x.Date >= minDate).OrderByDescending(x => x.Date).ToArray();
            var rows = new List<Row>();
            var hasMinDate = false;
            foreach (var exchangeRate in exchangeRates)
            {
                if (exchangeRate.Date == minDate)
                {
                    hasMinDate = true;
                }

                var row = new Row();
                row.Edit = new ExchangeRateForm { FileID = this.FileID, Referrer = this.ToReferrer(), Key = exchangeRate.Key };
                var cells = new List<Cell>();
                cells.Add(new Cell { Value = exchangeRate.Date });
                // Currency order must match GetColumns, which also sorts by Code; otherwise values
                // would land under the wrong heading.
                foreach (var currency in currencies.OrderBy(x => x.Code))
                {
                    cells.Add(new Cell { Value = context.GetExchangeRate(currency.Key, exchangeRate.Date) });
                }

                cells.Add(new Cell());
                row.Cells = cells.ToArray();
                rows.Add(row);
            }

            // The added row has no Key and carries Date = minDate, so ExchangeRateForm.PreGet
            // creates a new record preset to that date. It is the oldest date shown, so appending
            // it keeps the list in descending order.
            if (!hasMinDate)
            {
                var row = new Row();
                row.Edit = new ExchangeRateForm { FileID = this.FileID, Date = minDate, Referrer = this.ToReferrer() };
                var cells = new List<Cell>();
                cells.Add(new Cell { Value = minDate });
                foreach (var currency in currencies.OrderBy(x => x.Code))
                {
                    cells.Add(new Cell { Value = context.GetExchangeRate(currency.Key, minDate) });
                }

                cells.Add(new Cell());
                row.Cells = cells.ToArray();
                rows.Add(row);
            }

            return rows.ToArray();
        }
    }
}
