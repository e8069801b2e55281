/*
 * Builds the foreign currency revaluation worksheet as of a report date in two parts. First, for
 * each foreign-currency balance sheet account and sub-account, it converts the foreign balance at
 * the latest known exchange rate and compares the result with the booked base amount to get
 * unrealized gains or losses. Second, for each foreign currency, it replays daily movements at a
 * running average rate to find realized gains or losses. Non-zero results from both parts are
 * packed into a prefilled currency revaluation that a custom button offers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using static Manager.Model.CurrencyRevaluation;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.CurrencyRevaluations;
using ProtoBuf;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet
{
    [ProtoContract]
    sealed class ForeignCurrencyRevaluationWorksheetView : Report2<Manager.Model.ForeignCurrencyRevaluationWorksheet>
    {
        public override string Name
        {
            get { return "Foreign Currency Revaluation Worksheet"; }
        }

        public override HttpFramework.HttpHandler ParentHandler
        {
            get { return new ManagerServer.HttpHandlers.Businesses.Business.Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet.ForeignCurrencyRevaluationWorksheetList() { FileID = this.FileID }; }
        }

        public override HttpFramework.HttpHandler EditHandler
        {
            get { return new Reports.ForeignCurrencies.ForeignCurrencyRevaluationWorksheet.ForeignCurrencyRevaluationWorksheetForm() { FileID = this.FileID, Key = this.Key }; }
        }

        /// <summary>
        /// Each row's cells are added in the same order as these five columns, so adding or moving
        /// a column means changing every row builder below.
        /// </summary>
        public override Report2.ViewModel GetViewModel(Manager.Model.ForeignCurrencyRevaluationWorksheet report)
        {
            var model = new Report2.ViewModel();
            model.Subtitle = String.Format(Strings.As_at_XXX, report.Date.ToLocalShortDisplayString());

            model.Columns.Add(new Report2.Column() { Name = Strings.ForeignBalance, NumberStyle = Report2.NumberStyle.CurrencyParentheses, HideTotals = true });
            model.Columns.Add(new Report2.Column() { Name = Strings.ExchangeRate, NumberStyle = Report2.NumberStyle.CurrencyParentheses, HideTotals = true });
            model.Columns.Add(new Report2.Column() { Name = Strings.AdjustedBalance, NumberStyle = Report2.NumberStyle.CurrencyParentheses, HideTotals = true });
            model.Columns.Add(new Report2.Column() { Name = Strings.CurrentBalance, NumberStyle = Report2.NumberStyle.CurrencyParentheses, HideTotals = true });
            model.Columns.Add(new Report2.Column() { Name = Strings.GainLoss, NumberStyle = Report2.NumberStyle.CurrencyParentheses, IsBold = true });

            var baseCurrency = ApplicationData.Get(this.FileID).Single<BaseCurrency>();

            // The ledger is materialized once and limited to entries on or before the report date;
            // both parts below read from this array.
            var generalLedgerTransactions = new GeneralLedger(this.FileID).Where(x => x.Date <= report.Date).ToArray();
            var unrealizedGainsLosses = new List<Line>();
            var realizedGains = new List<RealizedGain>();

            var database = ApplicationData.Get(this.FileID);

            // Every foreign currency starts with its starting rate, or 1 when that rate is zero or
            // negative, flagged as a rate to divide by; dated rates below overwrite it.
            var exchangeRates = database.OfType<Manager.Model.ForeignCurrency>().ToDictionary(x => x.Key, x => new Tuple<decimal, bool>((x.StartingExchangeRate > 0) ? x.StartingExchangeRate : 1, true));

            // Only positive rates dated on or before the report date and tied to a currency are
            // considered.
            var relevantExchangeRates = from x in database.GetExchangeRates()
                                        where x.Date <= report.Date && x.Currency.HasValue && x.ExchangeRateValue > 0
                                        group x by x.Currency.Value;

            foreach (var table in relevantExchangeRates)
            {
                var currency = database.SingleOrDefault<Manager.Model.ForeignCurrency>(table.Key);
                if (currency != null)
                {
                    // The most recent rate in range wins, together with its own inverse flag.
                    var exchangeRate = table.OrderByDescending(x => x.Date).First();
                    exchangeRates[table.Key] = new Tuple<decimal, bool>(exchangeRate.ExchangeRateValue, exchangeRate.ExchangeRateIsInverse);
                }
            }

            // The base currency maps to 1 and is multiplied, so base balances convert to
            // themselves.
            exchangeRates.Add(baseCurrency.Key, new Tuple<decimal, bool>(1, false));

            // Only entries whose account can carry a currency amount and whose currency is not the
            // base currency are grouped.
            var foreignCurrencyAccounts = from x in generalLedgerTransactions
                                          where x.BalanceSheetAccount.CanHaveCurrencyAmount && !(x.AccountCurrency is BaseCurrency)
                                          group x by x.BalanceSheetAccount;

            foreach (var result in foreignCurrencyAccounts)
            {
                var parentRow = new Report2.GroupRow() { Name = result.Key.GetCodeAndName() };
                var subAccounts = from x in result
                                  group x by x.SubAccount;

                foreach (var table in subAccounts)
                {
                    NamedObject subAccount;
                    string subAccountName;
                    decimal balance;
                    decimal balanceInBaseCurrency;
                    Tuple<decimal, bool> exchangeRate;
                    decimal adjustedBalance;
                    decimal gainLoss;

                    // Entries without a sub-account, or whose sub-account is not found in the
                    // database, produce no row and no revaluation line.
                    if (table.Key.HasValue)
                    {
                        subAccount = database.SingleOrDefault<NamedObject>(table.Key);

                        if (subAccount != null)
                        {
                            subAccountName = subAccount.GetCodeAndName();
                            balance = table.Sum(x => x.AccountAmount);
                            balanceInBaseCurrency = table.Sum(x => x.BaseAmount);
                            // The rate lookup uses the currency of the group's first entry.
                            exchangeRate = exchangeRates[table.First().AccountCurrency.Key];
                            adjustedBalance = 0;
                            // A true flag divides and false multiplies: a foreign balance of 1000
                            // at rate 1.25 gives 800 when divided and 1250 when multiplied,
                            // rounded to base currency precision.
                            if (exchangeRate.Item2)
                            {
                                adjustedBalance = baseCurrency.Round(balance / exchangeRate.Item1);
                            }
                            else
                            {
                                adjustedBalance = baseCurrency.Round(balance * exchangeRate.Item1);
                            }
                            // A positive result means the revalued balance exceeds what the ledger
                            // holds in base currency.
                            gainLoss = adjustedBalance - balanceInBaseCurrency;

                            var row = new Report2.SimpleRow() { Name = subAccountName };
                            // The foreign balance cell and the current base balance cell link to
                            // the same transaction list, the second with BaseAmounts set.
                            row.Cells.Add(new Report2.Cell() { Value = balance, HttpHandler = new ForeignCurrencyRevaluationWorksheetAccountTransactions() { FileID = this.FileID, GeneralLedgerAccount = result.Key.Key, SubAccount = table.Key.Value, Date = report.Date } });
                            row.Cells.Add(new Report2.Cell() { Value = exchangeRate.Item1 });
                            row.Cells.Add(new Report2.Cell() { Value = adjustedBalance });
                            row.Cells.Add(new Report2.Cell() { Value = balanceInBaseCurrency, HttpHandler = new ForeignCurrencyRevaluationWorksheetAccountTransactions() { FileID = this.FileID, GeneralLedgerAccount = result.Key.Key, SubAccount = table.Key.Value, Date = report.Date, BaseAmounts = true } });
                            row.Cells.Add(new Report2.Cell() { Value = gainLoss });

                            parentRow.Rows.Add(row);

                            // Only non-zero differences become revaluation lines; the
                            // sub-account's type decides which field carries its key, and a type
                            // matching none leaves only the account set.
                            if (gainLoss != 0)
                            {
                                var unrealizedGainLoss = new Line() { Account = result.Key.Key, GainLoss = gainLoss };

                                if (subAccount is BankOrCashAccount)
                                {
                                    unrealizedGainLoss.BankOrCashAccount = table.Key;
                                }

                                if (subAccount is Customer)
                                {
                                    unrealizedGainLoss.Customer = table.Key;
                                }

                                if (subAccount is Supplier)
                                {
                                    unrealizedGainLoss.Supplier = table.Key;
                                }

                                if (subAccount is Employee)
                                {
                                    unrealizedGainLoss.Employee = table.Key;
                                }

                                if (subAccount is SpecialAccount)
                                {
                                    unrealizedGainLoss.SpecialAccount = table.Key;
                                }

                                unrealizedGainsLosses.Add(unrealizedGainLoss);
                            }
                        }
                    }
                }

                model.Rows.Add(parentRow);
            }

            // A total row closes the unrealized section.
            model.Rows.Add(new Report2.TotalRow());

            var realizedGainsLossesParentRow = new Report2.GroupRow() { Name = Strings.RealizedCurrencyGainsLosses };

            // Revaluation entries are left out here so the replay covers only actual currency
            // movements; their base amounts are added back separately below.
            var currencyAccounts = from x in generalLedgerTransactions
                                   where x.Date <= report.Date && x.AccountCurrency is Manager.Model.ForeignCurrency && !(x.Transaction is CurrencyRevaluation)
                                   group x by x.AccountCurrency;

            foreach (var currencyTransactions in currencyAccounts)
            {
                var currencyBalance = 0.0M;
                var currencyBalanceInBaseCurrency = 0.0M;

                // Entries are netted per day and replayed in date order, keeping a running foreign
                // balance and its base-currency cost.
                foreach (var day in from x in currencyTransactions
                                   group x by x.Date into g
                                   orderby g.Key
                                   select g)
                {
                    var balance = day.Sum(x => x.AccountAmount);
                    var balanceInBaseCurrency = day.Sum(x => x.BaseAmount);

                    // When a day's movement has the opposite sign to a non-zero running balance,
                    // its base value comes from the running average rate rather than the booked
                    // base amounts. Example: 100 foreign held at 150 base gives a ratio of 1.5; a
                    // day of -40 foreign booked at -56 base applies -60, leaving 90 base.
                    if (currencyBalance != 0 && balance != 0 && Math.Sign(currencyBalance) != Math.Sign(balance))
                    {
                        var percentageApplied = currencyBalanceInBaseCurrency / currencyBalance;
                        var amountApplied = baseCurrency.Round(balance * percentageApplied);
                        currencyBalanceInBaseCurrency += amountApplied;
                    }
                    else
                    {
                        currencyBalanceInBaseCurrency += balanceInBaseCurrency;
                    }

                    currencyBalance += balance;
                }


                // This is what the ledger actually holds: the booked base amounts plus the base
                // amounts of revaluations dated on or before the report date that were posted for
                // this currency.
                var currencyBalanceIncludingCurrencyRevaluations = currencyTransactions.Sum(x => x.BaseAmount);
                currencyBalanceIncludingCurrencyRevaluations += database.OfType<CurrencyRevaluation>().Where(x => x.Date <= report.Date).SelectMany(x => x.GetGeneralLedgerTransactions(database)).Where(x => x.ForeignExchangeRevaluationCurrency == currencyTransactions.Key).Sum(x => x.BaseAmount);

                // In the example above the booked base is 94 and the replayed cost is 90, so the
                // realized result is -4 unless revaluations add to the booked side.
                var realizedGainLoss = currencyBalanceInBaseCurrency - currencyBalanceIncludingCurrencyRevaluations;

                if (realizedGainLoss != 0)
                {
                    realizedGains.Add(new RealizedGain() { Currency = currencyTransactions.Key.Key, RealizedGainLoss = realizedGainLoss });
                }

                var row = new Report2.SimpleRow() { Name = currencyTransactions.Key.GetCodeAndName() };
                // The second cell stays empty so the values line up under the five columns.
                row.Cells.Add(new Report2.Cell() { Value = currencyBalance, HttpHandler = new ForeignCurrencyRevaluationWorksheetCurrencyTransactions() { FileID = this.FileID, Date = report.Date, Currency = currencyTransactions.Key.Key, Referrer = this.ToReferrer() } });
                row.Cells.Add(new Report2.Cell());
                row.Cells.Add(new Report2.Cell() { Value = currencyBalanceInBaseCurrency, HttpHandler = new ForeignCurrencyRevaluationWorksheetRealizedGains() { FileID = this.FileID, Date = report.Date, Currency = currencyTransactions.Key.Key, Referrer = this.ToReferrer() } });
                row.Cells.Add(new Report2.Cell() { Value = currencyBalanceIncludingCurrencyRevaluations, HttpHandler = new ForeignCurrencyRevaluationWorksheetCurrencyBaseAmountTransactions() { FileID = this.FileID, Date = report.Date, Currency = currencyTransactions.Key.Key, Referrer = this.ToReferrer() } });
                row.Cells.Add(new Report2.Cell() { Value = realizedGainLoss });

                realizedGainsLossesParentRow.Rows.Add(row);
            }

            model.Rows.Add(realizedGainsLossesParentRow);

            realizedGainsLossesParentRow.Rows.Sum(x => x.GetCells()[4].Value.Value);

            // The button appears only when there is at least one unrealized line or realized gain.
            // The revaluation, dated at the report date, is protobuf-serialized and passed as form
            // data to prefill a new currency revaluation.
            if ((unrealizedGainsLosses.Count > 0) || (realizedGains.Count > 0))
            {
                using (var stream = new MemoryStream())
                {
                    var transaction = new CurrencyRevaluation();
                    transaction.Date = report.Date;
                    transaction.Lines = unrealizedGainsLosses.ToArray();
                    transaction.RealizedGains = realizedGains.ToArray();
                    Serializer.Serialize(stream, transaction);
                    model.CustomButton = new Report2.FormButton() { Name = Strings.NewCurrencyRevaluation, HttpHandler = new CurrencyRevaluationForm() { FileID = this.FileID, Referrer = this.ToReferrer() }, Data = stream.ToArray() };
                }
            }

            model.Rows.Add(new Report2.TotalRow() { Name = Strings.UnrealizedCurrencyGainsLosses });

            return model;
        }
    }
}
