/*
 * Shows the sales transactions behind one tax code's line in the tax summary for the given period
 * and accounting basis.
 */
using Manager.Model.Enums;
using Manager.Query;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.TaxSummary
{
    internal sealed class TaxSummarySalesTransactions : TransactionViewer
    {
        public DateTime From;
        public DateTime To;
        public AccountingBasis AccountingBasis;
        public Guid TaxCode;

        protected override Transaction[] GetTransactions()
        {
            var query = ManagerServer.Extensions.TaxSummary.GetTaxSummary(this, From, To,
                AccountingBasis).SingleOrDefault(x => (x.TaxCode == TaxCode));

            // When the summary has no line for TaxCode, an empty array is returned instead of
            // null.
            if (query == null)
                return new Transaction[0];

            return query.Sales;
        }
    }
}
