/*
 * Turns each line of a sales order into a Transaction. The line amount is the unit amount times
 * the quantity, less a percentage discount and then a fixed discount, and is rounded to the
 * currency's decimal digits. Tax is added on top when the order's amounts exclude tax. The context
 * supplies the base currency, the customer currencies and the tax codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Manager.Model;
using Manager.Model.Master;
using Manager.Query;

namespace ManagerServer.Extensions
{
    /// <summary>
    /// Extension methods that enable  query based sales order access.
    /// </summary>
    public static class SalesOrderExtensions
    {
        internal static Transaction[] GetLinesAsTransactions(this Manager.Model.SalesOrder o, GeneralLedgerContext.Context context)
        {
            var set = new List<Transaction>();

            /*
             * Use the customer's currency if the customer is defined and the currency context is defined, in every other scenario use the global base currency.
             */
            var currency = context.BaseCurrency;
            // The customer's currency is used only when a base currency exists and the customer is
            // in the context; otherwise the base currency stays, even when it is null.
            if (currency.HasValue && o.Customer.HasValue && context.Customers.ContainsKey(o.Customer.Value))
            {
                currency = context.Customers[o.Customer.Value].Currency ?? currency.Value;
            }

            var decimalDigits = Currencies.GetDecimalDigits(currency);

            if (o.Lines != null)
                foreach (var line in o.Lines)
                {
                    var amount = line.Amount;
                    // A missing quantity counts as one, so a unit amount of 10 with no quantity
                    // gives 10.
                    var qty = line.Qty ?? decimal.One;
                    amount *= qty;

                    /*
                     * The unit amount * the quantity minus any transaction level specific discount.
                     */
                    if (amount != decimal.Zero && line.Discount.HasValue && line.Discount.Value != decimal.Zero)
                        amount = (amount / 100M) * (100M - line.Discount.Value);

                    // Example: 10 × 3 = 30, then a 10% discount gives 27, and a DiscountAmount of
                    // 2 leaves 25.
                    if (line.DiscountAmount.HasValue)
                        amount -= line.DiscountAmount.Value;

                    // Rounding comes after both discounts, with midpoints going away from zero, so
                    // 2.345 becomes 2.35 at two digits.
                    amount = Math.Round(amount, decimalDigits, MidpointRounding.AwayFromZero);

                    // A line is skipped only when both its amount and its quantity are zero.
                    if (amount == decimal.Zero && qty == decimal.Zero)
                        continue;

                    // The quantity's sign is made to match the amount's sign, so an amount of -25
                    // with a quantity of 3 gives a quantity of -3; a zero amount leaves the
                    // quantity as it is.
                    if (amount > decimal.Zero && qty < decimal.Zero)
                        qty *= decimal.MinusOne;

                    if (amount < decimal.Zero && qty > decimal.Zero)
                        qty *= decimal.MinusOne;

                    // A line without an account is posted to the suspense account.
                    var item = new Transaction
                    {
                        Reference = o.Reference,
                        Key = o.Key,
                        Date = o.Date,
                        Account = line.Account ?? ChartOfAccounts.Suspense,
                        Description = line.Description,
                        Tax = line.TaxCode,
                        Qty = qty,
                        TransactionAmount = amount,
                        TrackingCode = line.TrackingCode
                    };

                    /*
                     * Add the tax to the transaction amount when the amounts exclude tax.
                     **/
                    var taxCode = line.TaxCode;
                    // Tax is worked out on the rounded net amount, and only when the order
                    // excludes tax and the tax code is known to the context.
                    if (!o.AmountsIncludeTax && taxCode.HasValue && context.TaxCodes.ContainsKey(taxCode.Value))
                    {
                        var taxAmounts = context.TaxCodes[taxCode.Value].CalculateTaxAmounts(amount, decimalDigits, false);

                        foreach (var line_amount in taxAmounts)
                        {
                            var tax_amount = line_amount.Amount;

                            item.TransactionAmount += tax_amount;
                        }
                    }

                    set.Add(item);
                }

            return set.ToArray();
        }
    }
}
