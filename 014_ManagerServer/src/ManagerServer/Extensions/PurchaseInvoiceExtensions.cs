/*
 * Turns a purchase invoice's lines into ledger transactions, one per kept line, each carrying the
 * invoice's reference, key and issue date. A line's amount is multiplied by its quantity, reduced
 * by any percentage discount and rounded to the current culture's currency decimals. When the
 * invoice amounts exclude tax, the amount is then increased by each tax component, found through
 * the supplied tax code lookup. Purchase amounts keep their sign, unlike the sales conversion,
 * which negates them.
 */
namespace ManagerServer.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Manager.Extensions;
    using Manager.Model.Enums;

    public static class PurchaseInvoiceExtensions
    {
        /// <summary>
        /// Null lines are skipped, and a null Lines collection yields an empty array. The taxCodes
        /// lookup is only touched when the invoice excludes tax and a line has a tax code.
        /// </summary>
        internal static Transaction[] GetLinesAsTransactions(this Manager.Model.PurchaseInvoice o, Dictionary<Guid, TaxCodes.TaxCode> taxCodes)
        {
            var transactions = new List<Transaction>();
            // Precision comes from the calling thread's culture, so the same invoice can round
            // differently under different cultures.
            var numberOfDecimals = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalDigits;

            if (o.Lines != null)
            {
                foreach (var line in o.Lines)
                {
                    if (line == null)
                    {
                        continue;
                    }

                    // Lines with no account and a zero amount are dropped. A line with an account
                    // is kept even at zero, and a line with an amount but no account posts to
                    // Suspense.
                    if (!line.Account.HasValue && line.Amount == 0M)
                    {
                        continue;
                    }

                    // Amount
                    var amount = line.Amount;
                    // A missing quantity counts as one, so 12.50 with no Qty stays 12.50, and with
                    // Qty 3 it becomes 37.50.
                    var lineQty = line.Qty ?? 1M;
                    amount *= lineQty;

                    // Discount
                    if (amount != 0M
                        && line.Discount.HasValue
                        && line.Discount.Value != 0M)
                    {
                        // Discount is a percentage: 200 with discount 10 becomes 200 / 100 * 90 =
                        // 180, and rounding happens only after this.
                        amount = amount / 100M * (100M - line.Discount.Value);
                    }

                    // Round
                    amount = Math.Round(amount, numberOfDecimals, MidpointRounding.AwayFromZero);

                    // (Credit Entry) Reverse sign
                    if (amount > 0M && lineQty < 0M)
                    {
                        // These two checks make the quantity's sign follow the rounded amount's
                        // sign. Amount -10 with Qty -2 gives an amount of 20, so Qty becomes 2; a
                        // zero amount leaves Qty untouched.
                        lineQty *= -1M;
                    }
                    if (amount < 0M && lineQty > 0M)
                    {
                        lineQty *= -1M;
                    }

                    // Description
                    var description = !string.IsNullOrWhiteSpace(line.Description)
                        ? line.Description
                        : o.Description;

                    // Tax
                    var tc = line.TaxCode;
                    // The description falls back to the invoice's own description when the line
                    // has none.
                    var transaction = new Transaction
                    {
                        Reference = o.Reference,
                        Key = o.Key,
                        Type = TransactionType.PurchaseInvoiceItem,
                        Date = o.IssueDate,
                        Account = line.Account ?? Manager.Model.ChartOfAccounts.Suspense,
                        Description = description,
                        Tax = tc,
                        Item = line.Item,
                        Qty = lineQty,
                        InventoryItem = line.InventoryItem,
                        Customer = line.Customer,
                        Supplier = line.Supplier,
                        FixedAsset = line.FixedAsset,
                        TransactionAmount = amount,
                        TrackingCode = line.TrackingCode,
                    };

                    // Tax is added on top only when amounts exclude tax and the line's code is in
                    // the lookup; an unknown code silently adds nothing.
                    if (!o.AmountsIncludeTax && tc.HasValue && taxCodes.ContainsKey(tc.Value))
                    {
                        var taxCode = taxCodes[tc.Value];
                        // Each component's tax is rounded separately from the rounded, discounted
                        // amount and added to the line: 100 at components 10 and 5 gives 100 + 10
                        // + 5 = 115.
                        var taxComponentAmounts = taxCode.CalculateTaxAmounts(amount, numberOfDecimals, false);

                        foreach (var taxComponentAmount in taxComponentAmounts)
                        {
                            var taxComponentTax = taxComponentAmount.Item2;
                            transaction.TransactionAmount += taxComponentTax;
                        }
                    }

                    transactions.Add(transaction);
                }
            }

            return transactions.ToArray();
        }
    }
}
