using System;
using System.Linq;
using Manager.Extensions;
using Manager.Model;
using Manager.Model.Enums;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business.Customers
{
    /// <summary>
    /// Shows disbursements recoverable of the given customer.
    /// </summary>
    internal sealed class DisbursementsRecoverable
        : Table
    {
        /// <summary>
        /// The key of the customer to view the disbursements recoverable of.
        /// </summary>
        public Guid CustomerID;

        /// <summary>
        /// The title of the table.
        /// </summary>
        protected override string GetTitle()
        {
            return "Disbursements recoverable";
        }

        /// <summary>
        /// Gets the columns of this table.
        /// </summary>
        protected override Column[] GetColumns()
        {
            return new[]
                        {
                            new Column {Name = Strings.Date, Type = typeof (DateTime)},
                            new Column {Name = Strings.Customer},
                            new Column {Name = Strings.Description},
                            new Column {Name = Strings.Amount, Type = typeof (decimal), Sum = true}
                        };
        }

        /// <summary>
        /// Gets the rows of this table.
        /// </summary>
        protected override Row[] GetRows()
        {
            // Take a copy of the referrer to ensure its state isn't overwritten before being applied to each row URL.
            Guid referrer = this.ToReferrer();

            // Get the customer.
            var customer = Objects.Get(FileID.Value).OfType<Customer>().Single(x => x.Key == CustomerID);

            // Get the transactions.
            var transactions = this.GetTransactions(AccountingBasis.Cash);

            // Get applicable lines and sort them.
            var lines = transactions.Where(x => x.Account == ChartOfAccounts.DisbursementsRecoverable
                                             && x.Customer == CustomerID).OrderByDescending(x => x.Date).ToArray();

            // Rows follow the date-descending order of the lines, so the newest disbursement is
            // first.
            var rows = new Row[lines.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = new Row();
                // Only cash-basis lines posted to disbursements recoverable for this customer are
                // included; the customer is looked up with Single, which throws if the key is
                // unknown.
                var transaction = lines[i];
                // Every row shares the one referrer taken above, so each edit link returns to this
                // table.
                rows[i].Edit = transaction.GetUrl(FileID.Value, referrer);
                rows[i].View = transaction.GetViewUrl(FileID.Value);
                rows[i].Cells = new[]
                                    {
                                        new Cell {Value = transaction.Date},
                                        new Cell {Value = customer.Name},
                                        new Cell {Value = transaction.Description},
                                        new Cell {Value = new CurrencyAmount(transaction.AccountAmount, transaction.AccountCurrency)}
                                    };
            }
            return rows;
        }
    }
}
