/*
 * Drill-down list behind one cell of the cash account summary. It takes the ledger lines of one
 * general ledger account and one cash account dated within From and To, both ends inclusive. It
 * keeps only positive amounts when Credits is set, or only negative ones when Debits is set.
 * CashAccountSummaryView fills these fields with the cell's period and whether it is an inflow or
 * an outflow.
 */
using Manager.Model;
using Manager.Query.GeneralLedger;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.CashAccountSummary
{
    sealed class CashAccountSummaryTransactions : TransactionViewer
    {
        public DateTime From;
        public DateTime To;
        public Guid GeneralLedgerAccount;
        public Guid CashAccount;
        public bool Debits;
        public bool Credits;

        /// <summary>
        /// The base's MultipleByOne hook returns true only for the Debits case, which is the one
        /// that selects negative amounts.
        /// </summary>
        protected override bool MultipleByOne() => this.Debits;

        protected override bool ShowTransactionAmount() => true;

        protected override IEnumerable<GeneralLedgerTransaction> GetTransactions()
        {
            IEnumerable<GeneralLedgerTransaction> transactions = new GeneralLedger(this.FileID)
                .Where(x => x.GeneralLedgerAccount.Key == this.GeneralLedgerAccount && x.CashAccount?.Key == this.CashAccount && x.Date >= this.From && x.Date <= this.To);
            // Credits is checked first, so it wins if both flags are set; with neither flag set
            // the method returns null.
            if (this.Credits)
                return transactions.Where(x => x.TransactionAmount > 0);
            else if (this.Debits)
                return transactions.Where(x => x.TransactionAmount < 0);
            else
                return null;
        }
    }
}
