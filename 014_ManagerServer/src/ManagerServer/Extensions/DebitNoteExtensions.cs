/*
 * Turns a debit note's lines into one transaction per line, each stored as a credit. Each amount
 * is qty times price, less any percentage discount, rounded to the current culture's currency
 * digits and then negated. Tax is added on top when the note's amounts exclude tax. Null lines,
 * and lines with neither an account nor an amount, are skipped.
 */
namespace ManagerServer.Extensions
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Manager.Extensions;
    using Manager.Model;

    #endregion //Using Directives

    public static class DebitNoteExtensions
    {
        /// <summary>
        /// Gets the lines as transactions.
        /// </summary>
        /// <param name="debitNote">The debit note.</param>
        /// <param name="taxCodes">The tax codes.</param>
        /// <returns>Returns a Transaction[] representation of the Debit Note</returns>
        internal static Transaction[] GetLinesAsTransactions(this DebitNote debitNote, Dictionary<Guid, TaxCodes.TaxCode> taxCodes)
        {
            List<Transaction> transactions = new List<Transaction>();
            // The number of decimal places comes from the thread's culture, so the same note can
            // round differently under another culture.
            var rounding = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalDigits;

            if (debitNote.Lines != null)
            {
                foreach (TransactionLine line in debitNote.Lines)
                {
                    if (line == null)
                    {
                        continue;
                    }

                    // A line with an amount but no account is kept and posted to Suspense below.
                    if (!line.Account.HasValue && line.Amount == 0)
                    {
                        continue;
                    }

                    // A missing quantity counts as 1.
                    var qty = line.Qty ?? 1;
                    Guid? tax = line.TaxCode;

                    decimal amount = line.Amount * qty;

                    if (amount != 0 && line.Discount.HasValue && line.Discount.Value != 0)
                    {
                        // Discount is a percentage: an amount of 200 with a discount of 10 gives
                        // 200 / 100 * 90 = 180.
                        amount = amount / 100 * (100 - line.Discount.Value);
                    }

                    amount = Math.Round(amount, rounding, MidpointRounding.AwayFromZero);

                    // The quantity's sign is made to match the amount's sign: qty -2 with amount
                    // 50 becomes 2, and both are negated in the transaction.
                    if (amount > 0 && qty < 0)
                    {
                        qty = qty * -1;
                    }

                    if (amount < 0 && qty > 0)
                    {
                        qty = qty * -1;
                    }

                    Transaction transaction = new Transaction
                    {
                        Reference = debitNote.Reference, 
                        Key = debitNote.Key, 
                        Type = TransactionType.DebitNote, 
                        Date = debitNote.IssueDate, 
                        Account = line.Account ?? ChartOfAccounts.Suspense, 
                        Description = line.Description, 
                        Tax = tax, 
                        Item = line.Item, 
                        Qty = (qty * -1), 
                        InventoryItem = line.InventoryItem, 
                        Customer = line.Customer, 
                        Supplier = line.Supplier, 
                        FixedAsset = line.FixedAsset, 
                        TransactionAmount = (amount * -1), 
                        TrackingCode = line.TrackingCode 
                    };

                    // Tax is worked out on the rounded amount before it is negated, and each part
                    // is negated to match the credit. An unknown tax code adds no tax but still
                    // sets Tax.
                    if (!debitNote.AmountsIncludeTax && tax.HasValue && taxCodes.ContainsKey(tax.Value))
                    {
                        var taxCode = taxCodes[tax.Value];
                        
                        foreach (var calculatedTax in taxCode.CalculateTaxAmounts(amount, rounding, false)) 
                        {
                            var taxAmount = calculatedTax.Item2 * -1;

                            transaction.TransactionAmount += taxAmount;
                        }
                    }

                    transactions.Add(transaction);
                }
            }

            return transactions.ToArray();
        }
    }
}
