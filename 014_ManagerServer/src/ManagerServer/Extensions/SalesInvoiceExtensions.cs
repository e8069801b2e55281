/*
 * Converts a sales invoice's lines into ledger transactions whose amounts and quantities are
 * negated relative to the line figures, plus at most one rounding transaction. Each line is
 * processed as on the purchase side: amount times quantity, percentage discount, rounding to the
 * current culture's currency decimals, and tax added when the invoice excludes tax. Alongside
 * this, a positive running total of amounts and taxes is kept, so that for imperial or automatic
 * rounding the fractional remainder can be posted to the rounding expense account. A separate
 * helper fetches the sales invoice list from the HTTP handler.
 */
namespace ManagerServer.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Manager.Extensions;
    using Manager.Model.Enums;

    public static class SalesInvoiceExtensions
    {
        /// <summary>The business's sales invoices as the sales invoices list has them (SalesInvoices).</summary>
        internal static SalesInvoices.Item[] GetSalesInvoices(HttpHandler httpHandler) => httpHandler.GetSalesInvoices(null);

        /// <summary>
        /// Unlike the purchase version, the line's description is used as is, with no fallback to
        /// the invoice description. Null lines are skipped, and a null Lines collection gives no
        /// transactions and no rounding line.
        /// </summary>
        internal static Transaction[] GetLinesAsTransactions(this Manager.Model.SalesInvoice o, Dictionary<Guid, TaxCodes.TaxCode> taxCodes)
        {
            var transactions = new List<Transaction>();
            // Rounding precision follows the calling thread's culture.
            var numberOfDecimals = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalDigits;

            if (o.Lines != null)
            {
                // Sums the rounded line amounts and their taxes in the invoice's own sign, not
                // negated. Only the rounding step after the loop reads it.
                decimal totalAmount = 0;

                foreach (var line in o.Lines)
                {
                    if (line == null)
                    {
                        continue;
                    }

                    // Lines with neither an account nor an amount are dropped; an amount with no
                    // account goes to Suspense.
                    if (!line.Account.HasValue && line.Amount == 0M)
                    {
                        continue;
                    }

                    // Tax
                    var tc = line.TaxCode;

                    // Amount
                    var amount = line.Amount;
                    var lineQty = line.Qty ?? 1M;
                    amount *= lineQty;

                    // Discount
                    if (amount != 0M
                        && line.Discount.HasValue
                        && line.Discount.Value != 0M)
                    {
                        // Discount is a percentage: 200 at 10 becomes 180 before rounding.
                        amount = amount / 100M * (100M - line.Discount.Value);
                    }

                    // Round
                    amount = Math.Round(amount, numberOfDecimals, MidpointRounding.AwayFromZero);

                    // (Credit Entry) Reverse sign
                    if (amount > 0M && lineQty < 0M)
                    {
                        // The quantity's sign is aligned with the amount's sign here, and both are
                        // negated when the transaction is built, so a normal sale posts a negative
                        // amount and a negative quantity.
                        lineQty *= -1M;
                    }
                    if (amount < 0M && lineQty > 0M)
                    {
                        lineQty *= -1M;
                    }

                    // Assign Customer
                    if (line.Account == Manager.Model.ChartOfAccounts.WorkInProgress)
                    {
                        // Work in progress lines are tied to the invoice's recipient. This writes
                        // to the line object itself, so the caller's invoice is changed as a side
                        // effect.
                        line.Customer = o.To;
                    }

                    // Create
                    var transaction = new Transaction
                    {
                        Reference = o.Reference,
                        Key = o.Key,
                        Type = TransactionType.SalesInvoiceItem,
                        Date = o.IssueDate,
                        Account = line.Account ?? Manager.Model.ChartOfAccounts.Suspense,
                        Description = line.Description,
                        Tax = tc,
                        Item = line.Item,
                        Qty = lineQty * -1M,
                        InventoryItem = line.InventoryItem,
                        Customer = line.Customer,
                        Supplier = line.Supplier,
                        FixedAsset = line.FixedAsset,
                        TransactionAmount = amount * -1M,
                        TrackingCode = line.TrackingCode,
                    };

                    // Tax is computed on the positive rounded amount. Each component is then
                    // negated and added to the already negated transaction amount, while the
                    // positive component goes into the running total: 100 at 10 posts -110 and
                    // adds 110 to the total.
                    if (!o.AmountsIncludeTax && tc.HasValue && taxCodes.ContainsKey(tc.Value))
                    {
                        var taxCode = taxCodes[tc.Value];
                        var taxComponentAmounts = taxCode.CalculateTaxAmounts(amount, numberOfDecimals, false);

                        foreach (var taxComponentAmount in taxComponentAmounts)
                        {
                            var taxComponentTax = taxComponentAmount.Item2 * -1M;
                            totalAmount += taxComponentAmount.Item2;
                            transaction.TransactionAmount += taxComponentTax;
                        }
                    }

                    // Added after its tax, so totalAmount ends as the invoice's gross sum, for
                    // example 123.45.
                    totalAmount += amount;

                    transactions.Add(transaction);
                } 

                // Invoice Rounding Line

                // Round down
                if (o.RoundingMethod == RoundingMethod.Imperial)
                {
                    // Imperial rounding keeps the fractional part: 123.45 - 123 = 0.45. Posted
                    // positive against the negative line credits, it brings them to -123. For a
                    // negative total such as -12.30, Math.Floor gives -13, so the remainder is
                    // 0.70.
                    var roundedAmount = totalAmount - Math.Floor(totalAmount);

                    // A whole-number total adds no rounding line.
                    if (roundedAmount != 0M)
                    {
                        transactions.Add(
                            new Transaction
                            {
                                Reference = o.Reference,
                                Key = o.Key,
                                Type = TransactionType.SalesInvoiceItem,
                                Date = o.IssueDate,
                                Account = Manager.Model.ChartOfAccounts.RoundingExpense,
                                Description = "Rounding",
                                TransactionAmount = roundedAmount,
                            });
                    }
                }

                // Round to nearest
                if (o.RoundingMethod == RoundingMethod.Automatic)
                {
                    // Automatic rounding goes to the nearest whole number, with halves away from
                    // zero. A total of 123.45 gives 0.45, while 123.60 gives 123.60 - 124 = -0.40,
                    // which takes the credits to -124. Only one branch can run, since each tests a
                    // different enum value.
                    var roundedAmount = totalAmount - Math.Round(totalAmount, 0, MidpointRounding.AwayFromZero);

                    if (roundedAmount != 0M)
                    {
                        transactions.Add(
                            new Transaction
                            {
                                Reference = o.Reference,
                                Key = o.Key,
                                Type = TransactionType.SalesInvoiceItem,
                                Date = o.IssueDate,
                                Account = Manager.Model.ChartOfAccounts.RoundingExpense,
                                Description = "Rounding",
                                TransactionAmount = roundedAmount,
                            });
                    }
                }
            }

            return transactions.ToArray();
        }
    }
}
