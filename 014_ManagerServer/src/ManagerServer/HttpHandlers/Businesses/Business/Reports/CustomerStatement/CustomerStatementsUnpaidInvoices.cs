/*
 * Lists, as of a cut-off date, each customer with outstanding invoices: how many such invoices
 * they have and the total left unpaid. General ledger lines up to the date are summed per invoice.
 * Each nonzero invoice balance is then added to the customer the invoice is issued to. Customers
 * whose balances net to zero are left out, and each remaining row links to that customer's
 * statement at the same date.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CustomerStatement
{
    public sealed class CustomerStatementsUnpaidInvoices : Table
    {
        /// <summary>
        /// Cut-off date, inclusive, applied both to invoice issue dates and to ledger transaction
        /// dates.
        /// </summary>
        public DateTime To;

        protected override string GetTitle()
        {
            return Strings.CustomerStatements;
        }

        #region Columns

        protected override Column[] GetColumns()
        {
            return new Column[]
            {
                new Column
                {
                    Name = Strings.Code,
                    IsOptional = true,
                    Type = typeof(int)
                },
                new Column
                {
                    Name = Strings.Customer,
                    Type = typeof(string)
                },
                new Column
                {
                    Name = Strings.UnpaidInvoices,
                    Type = typeof(int),
                    Sum = true
                },
                new Column
                {
                    Name = Strings.Total,
                    Type = typeof(decimal),
                    IsBold = true,
                    Sum = true
                }
            };
        }

        #endregion

        /// <summary>
        /// Running tally for one customer, filled in by GetRows before it builds the rows.
        /// </summary>
        public sealed class Item
        {
            public Guid Customer;
            public string Code;
            public string Name;
            public int Count;
            public decimal UnpaidInvoices;
            /// <summary>
            /// The customer's own currency, falling back to the base currency, or null when there
            /// is no base currency.
            /// </summary>
            public Guid? Currency;
        }

        protected override IEnumerable<Row> GetRows()
        {
            var baseCurrency = this.GetBaseCurrencyGuid();
            var customers = Objects.Get(FileID.Value).OfType<Customer>().Select(
                x => new Item
                {
                    Customer = x.Key,
                    Name = x.Name,
                    Code = x.Code,
                    Currency = baseCurrency.HasValue ? x.Currency ?? baseCurrency : null
                }).ToDictionary(x => x.Customer);
            // Keyed by invoice so each ledger balance can find its invoice; invoices issued after
            // To are absent, so their balances are skipped below.
            var invoices = Objects.Get(FileID.Value).OfType<SalesInvoice>().Where(x => x.IssueDate <= To).ToDictionary(x => x.Key);
            // Only lines posted to a customer account and tagged with an invoice count; a fully
            // settled invoice sums to zero and is dropped here.
            var balances = Manager.Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value).
                Where(x => x.Date <= To).Where(
                    x => customers.ContainsKey(x.Account) && x.Invoice.HasValue).
                    GroupBy(x => x.Invoice.Value).Select(x => new
                {
                    x.Key,
                    Balance = x.Sum(y => y.AccountAmount)
                }).Where(x => x.Balance != 0).ToArray();
            foreach (var balance in balances)
                if (invoices.ContainsKey(balance.Key))
                {
                    // The balance goes to the invoice's customer, not to the account on the ledger
                    // lines; invoices with no customer are ignored.
                    var to = invoices[balance.Key].To;
                    if (to.HasValue)
                    {
                        var customer = customers[to.Value];
                        customer.Count++;
                        customer.UnpaidInvoices += balance.Balance;
                    }
                }

            // Example: invoices of 100 and -30 for one customer give Count 2 and Total 70;
            // balances of 50 and -50 net to 0, so that customer gets no row.
            return (from x in customers
                where x.Value.UnpaidInvoices != 0
                orderby x.Value.Name
                select new Row
                {
                    // Opening a row shows that customer's statement as of the same cut-off date.
                    View = new CustomerStatement
                    {
                        FileID = FileID,
                        Key = x.Value.Customer,
                        To = To
                    },
                    Cells = new[]
                    {
                        new Cell
                        {
                            Value =  x.Value.Code
                        },
                        new Cell
                        {
                            Value =  x.Value.Name
                        },
                        new Cell
                        {
                            Value =  x.Value.Count
                        },
                        new Cell
                        {
                            Value =  new CurrencyAmount(x.Value.UnpaidInvoices, x.Value.Currency)
                        }
                    }
                }).ToArray();
        }
    }
}
