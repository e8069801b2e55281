/*
 * Computes per-account tax audit rows for a date range, as the source data for the tax audit and,
 * through TaxSummary, the tax summary. Each account's transactions in the range are grouped first
 * by tax code and then by transaction type. Each type is sorted into a Sales or Purchases bucket
 * on an Item. Items keep the raw transactions, and every total is computed on demand from them, so
 * totals always match the listed transactions.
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
    public static class TaxAudit
    {
        /// <summary>
        /// One row per account and tax code. Sales amounts are stored as credits (negative) and
        /// flipped to positive by NetSales and TaxCollected. For example, a sale with BaseAmount
        /// -300 gives NetSales 300.
        /// </summary>
        internal sealed class Item
        {
            public Guid AccountID;
            public string AccountName;
            public Guid? TaxCodeID;
            public string TaxCodeName;
            public decimal TaxCodeRate;

            public decimal NetPurchases => Purchases.Sum(x => x.BaseAmount);
            public decimal TaxPaid => Purchases.Sum(x => x.BaseTaxAmount);

            public List<Transaction> Sales = new List<Transaction>();

            public decimal NetSales => Sales.Sum(x => x.BaseAmount) * -1;
            public decimal TaxCollected => Sales.Sum(x => x.BaseTaxAmount) * -1;

            public List<Transaction> Purchases = new List<Transaction>();

            /// <summary>
            /// Net of purchases minus sales, which equals the raw BaseAmount sum of both lists. For
            /// example, purchases of 100 and NetSales of 300 give 100 - 300 = -200.
            /// </summary>
            public decimal Amount => NetPurchases + NetSales * -1;
            public decimal TaxAmount => TaxPaid + TaxCollected * -1;

            public decimal TotalAmount => Amount + TaxAmount;
        }

        internal static Item[] GetTaxAudit(this HttpHandler httpHandler, DateTime from, DateTime to, AccountingBasis accountingBasis)
        {
            // Loads accounts with their transactions under the requested accounting basis, for the
            // business file this handler serves.
            var accounts = GetAccountsWithTransactions(httpHandler.Objects, httpHandler.FileID.Value, accountingBasis);

            // Keyed by tax code key so each group's code is a direct lookup. A transaction whose
            // tax code is not in this active set makes the indexer below throw
            // KeyNotFoundException.
            var d = httpHandler.GetActiveTaxCodes().ToDictionary(x => x.Key);

            var items = new List<Item>();
            foreach (var account in accounts)
            {
                // Both range ends are inclusive. Tax lines are dropped so that tax is counted only
                // once, through each base line's BaseTaxAmount.
                var transactions = account.Transactions.Where(x => x.Date >= from && x.Date <= to && !x.IsTaxTransaction).ToArray();

                // Escape transactions moved to another account during the period

                if (account.Key == ChartOfAccounts.RetainedEarnings)
                    transactions = transactions.Where(x => x.Account == ChartOfAccounts.RetainedEarnings).ToArray();

                // Transactions with no tax code form their own group with key null. That group
                // gets rate 0 and a null name.
                foreach (var group in transactions.GroupBy(x => x.Tax))
                {
                    var taxCodeRate = 0M;
                    string taxCodeName = null;
                    if (group.Key != null)
                    {
                        var taxCode = d[group.Key.Value];
                        taxCodeName = taxCode.Name;
                        taxCodeRate = taxCode.GetEffectiveRate();
                    }

                    var item = new Item()
                    {
                        AccountID = account.Key,
                        AccountName = account.Name,
                        TaxCodeID = group.Key,
                        TaxCodeName = taxCodeName,
                        TaxCodeRate = taxCodeRate,
                    };

                    // Each `continue` in the switch moves on to the next subgroup, so every
                    // subgroup is handled exactly once.
                    foreach (var subgroup in group.GroupBy(x => x.Type))
                    {
                        switch (subgroup.Key)
                        {
                            case TransactionType.CreditNote:
                                item.Sales.AddRange(subgroup);
                                continue;

                            case TransactionType.SalesInvoice:
                                item.Sales.AddRange(subgroup);
                                continue;

                            case TransactionType.PurchaseInvoice:
                                item.Purchases.AddRange(subgroup);
                                continue;

                            case TransactionType.DebitNote:
                                item.Purchases.AddRange(subgroup);
                                continue;

                            case TransactionType.BankReceipt: // Customer refunds
                                item.Sales.AddRange(subgroup);
                                continue;

                            case TransactionType.WithholdingTaxReceipt:
                                item.Purchases.AddRange(subgroup);
                                continue;

                            case TransactionType.BankPayment: // Vendor refunds
                                item.Purchases.AddRange(subgroup);
                                continue;

                            // JournalEntry that is net purchase or sale

                            default:
                                // A line is placed by its sign. A journal line with BaseAmount -50
                                // and tax -5 sums to -55 and counts as a sale. A line whose
                                // amounts sum to exactly 0 lands in neither list.
                                item.Sales.AddRange(subgroup.Where(x => x.BaseAmount + x.BaseTaxAmount < 0));
                                item.Purchases.AddRange(subgroup.Where(x => x.BaseAmount + x.BaseTaxAmount > 0));
                                continue;
                        }
                    }

                    items.Add(item);

                }
            }

            return items.ToArray();
        }

    }
}
