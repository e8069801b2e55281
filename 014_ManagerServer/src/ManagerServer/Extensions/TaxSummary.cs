/*
 * Rolls the tax audit rows up into one row per tax code, for the tax summary report. It calls
 * GetTaxAudit with the same range and basis and merges rows from different accounts that share a
 * tax code. Rows with no tax code, and rows for the tax liability account, are left out.
 */
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using static Manager.Query.GeneralLedgerAccounts2;

namespace ManagerServer.Extensions
{
    public static class TaxSummary
    {
        /// <summary>
        /// Uses the same sign convention as TaxAudit.Item, with sales flipped to positive. It holds
        /// arrays built once, not lists.
        /// </summary>
        internal sealed class Item
        {
            public Guid TaxCode;
            public string TaxCodeName;
            public decimal TaxCodeRate;

            public Transaction[] Sales;
            public Transaction[] Purchases;

            public decimal NetPurchases => Purchases.Sum(x => x.BaseAmount);
            public decimal TaxPaid => Purchases.Sum(x => x.BaseTaxAmount);

            public decimal NetSales => Sales.Sum(x => x.BaseAmount) * -1;
            public decimal TaxCollected => Sales.Sum(x => x.BaseTaxAmount) * -1;
        }

        internal static Item[] GetTaxSummary(this HttpHandler httpHandler, DateTime from, DateTime to, AccountingBasis accountingBasis)
        {
            var accounts = TaxAudit.GetTaxAudit(httpHandler, from, to, accountingBasis);

            var items = new List<Item>();
            // Groups come out in the order their tax code first appears among the audit rows.
            foreach (var group in accounts.Where(x => x.TaxCodeID != null && x.AccountID != ChartOfAccounts.TaxLiability).GroupBy(x => x.TaxCodeID.Value))
            {
                var item = new Item()
                {
                    TaxCode = group.Key,
                    TaxCodeName = group.First().TaxCodeName,
                    TaxCodeRate = group.First().TaxCodeRate,

                    Sales = group.SelectMany(x => x.Sales).ToArray(),
                    Purchases = group.SelectMany(x => x.Purchases).ToArray(),
                };

                items.Add(item);
            }

            return items.ToArray();
        }

    }
}
