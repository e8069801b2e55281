/*
 * Builds the list of tax codes available in a business file and does the rate arithmetic on them.
 * Codes come from three kinds of object in the file: built-in master codes enabled by a matching
 * in-built marker object, user-defined codes with their own components, and UK VAT flat rate codes
 * whose payable rate differs from the charged rate. Each becomes a TaxCode whose components carry
 * a charged Rate and a PayableRate. The invoice converters look codes up by Key to add tax to
 * lines, and the payable calculation applies the flat rate rule only to codes whose Type marks
 * them as flat rate.
 */
namespace ManagerServer.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class TaxCodes
    {
        /// <summary>
        /// Requires FileID to be set, since .Value on an empty nullable throws. The result lists
        /// built-in codes first, then user-defined codes, then flat rate codes.
        /// </summary>
        internal static TaxCode[] GetActiveTaxCodes(this HttpHandler httpHandler)
        {
            var objects = httpHandler.Objects.Get(httpHandler.FileID.Value);
            var taxCodes = new List<TaxCode>();

            // ToDictionary throws if two in-built marker objects share a key; the dictionary is
            // only used to test which master codes are enabled.
            var inBuiltTaxCodes = objects
                .OfType<Manager.Model.InBuiltTaxCode>()
                .ToDictionary(x => x.Key);

            // In Built Tax Codes
            foreach (var taxCode in Manager.Model.TaxCodes.MasterTaxCodes.Where(x => inBuiltTaxCodes.ContainsKey(x.Key)))
            {
                // Built-in codes get a single component whose payable rate equals its rate, and
                // they leave Type null, so their payable tax takes the percentage path.
                taxCodes.Add(
                    new TaxCode
                    {
                        Key = taxCode.Key,
                        Name = taxCode.Code,
                        Components = new[]
                        {
                            new TaxCode.Component
                            {
                                Name = taxCode.Code,
                                Rate = taxCode.Rate,
                                PayableRate = taxCode.Rate,
                            }
                        }
                    }
                    );
            }

            // Tax Codes
            taxCodes.AddRange(
                objects
                    .OfType<Manager.Model.TaxCode>()
                    .Select(
                        x =>
                            new TaxCode
                            {
                                Type = Manager.Serialization.TaxCode,
                                Key = x.Key,
                                Name = x.Name,
                                Components = x.Components.Select(
                                    y =>
                                        new TaxCode.Component
                                        {
                                            Name = y.Name,
                                            Rate = y.Rate,
                                            PayableRate = y.Rate,
                                        }).ToArray(),
                            }));

            // United Kingdom VAT FLat Rate Tax Codes
            foreach (var country in objects
                .OfType<Manager.Model.CountryUnitedKingdomVatFlatRateTaxCode>()
                .ToArray())
            {
                // Flat rate codes charge at VatRate but record FlatRate as payable, and their Type
                // sends CalculatePayableTaxAmounts to a plain percentage of the amount.
                taxCodes.Add(
                    new TaxCode
                    {
                        Type = Manager.Serialization.CountryUnitedKingdomVatFlatRateTaxCode,
                        Key = country.Key,
                        Name = country.Name,
                        Components = new[]
                        {
                            new TaxCode.Component
                            {
                                // The rate is concatenated with default decimal formatting, so the
                                // name follows the current culture's decimal separator.
                                Name = "VAT " + country.VatRate + "%",
                                Rate = country.VatRate,
                                PayableRate = country.FlatRate,
                            }
                        }
                    });
            }

            return taxCodes.ToArray();
        }

        /// <summary>
        /// Holds one tax code. Components may be null, which every calculation here treats as no
        /// tax.
        /// </summary>
        public sealed class TaxCode
        {
            public Guid Key;
            public string Name;
            /// <summary>
            /// Null for built-in codes and set for user-defined and flat rate codes; only
            /// CalculatePayableTaxAmounts reads it.
            /// </summary>
            public Guid? Type;
            public Component[] Components;

            /// <summary>
            /// Returns one (component name, tax) pair per component with a positive Rate, each
            /// rounded on its own, so their sum can differ from the tax on the combined rate.
            /// </summary>
            public Tuple<string, decimal>[] CalculateTaxAmounts(decimal amount, int numberOfDecimals, bool amountIncludeTax)
            {
                var taxes = new List<Tuple<string, decimal>>();

                if (this.Components != null)
                {
                    // The combined rate is only needed for tax-inclusive amounts, to back out the
                    // net base.
                    var effectiveRate = this.GetEffectiveRate();

                    foreach (var c in this.Components)
                    {
                        // Components with a zero or negative rate are omitted from the result
                        // rather than listed with zero tax.
                        if (c.Rate <= 0M)
                        {
                            continue;
                        }

                        if (amountIncludeTax)
                        {
                            // Tax-inclusive: components 10 and 5 give an effective rate of 15, so
                            // 115 splits as 115 / 115 * 10 = 10 and 5.
                            var taxAmount = Math.Round(amount / (100M + effectiveRate) * c.Rate, numberOfDecimals, MidpointRounding.AwayFromZero);

                            taxes.Add(
                                new Tuple<string, decimal>(c.Name, taxAmount));
                        }

                        if (!amountIncludeTax)
                        {
                            // Tax-exclusive, the case the invoice converters use: 100 at 10 gives
                            // 100 / 100 * 10 = 10. The two flag checks are mutually exclusive.
                            var taxAmount = Math.Round(amount / 100M * c.Rate, numberOfDecimals, MidpointRounding.AwayFromZero);

                            taxes.Add(
                                new Tuple<string, decimal>(c.Name, taxAmount));
                        }
                    }
                }

                return taxes.ToArray();
            }

            /// <summary>
            /// Computes the tax owed per component from PayableRate instead of Rate; components
            /// with a non-positive payable rate are omitted.
            /// </summary>
            public Tuple<string, decimal>[] CalculatePayableTaxAmounts(decimal amount, int numberOfDecimals)
            {
                var taxes = new List<Tuple<string, decimal>>();

                if (this.Components != null)
                {
                    // The summed payable rate is used only by the percentage path.
                    var payableRateRate = this.GetPayableRateRate();

                    foreach (var c in this.Components)
                    {
                        if (c.PayableRate <= 0M)
                        {
                            continue;
                        }

                        var taxAmount = 0M;

                        // UK VAT Flat Rate Scheme
                        if (this.Type.HasValue && this.Type.Value == Manager.Serialization.CountryUnitedKingdomVatFlatRateTaxCode)
                        {
                            // The flat rate scheme applies the payable rate straight to the
                            // amount: 120 at 16.5 gives 19.80. Otherwise the amount is treated as
                            // tax-inclusive, so 110 at 10 gives 110 / 110 * 10 = 10.
                            taxAmount = Math.Round(amount / 100M * c.PayableRate, numberOfDecimals, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // Percentage
                            taxAmount = Math.Round(amount / (100M + payableRateRate) * c.PayableRate, numberOfDecimals, MidpointRounding.AwayFromZero);
                        }

                        taxes.Add(
                            new Tuple<string, decimal>(c.Name, taxAmount));
                    }
                }

                return taxes.ToArray();
            }

            /// <summary>
            /// Returns the sum of the components' payable rates, or 0 when Components is null or
            /// empty; the single-component branch gives the same value the sum would.
            /// </summary>
            public decimal GetPayableRateRate()
            {
                if (this.Components == null)
                {
                    return 0M;
                }

                if (this.Components.Length == 0)
                {
                    return 0M;
                }

                if (this.Components.Length == 1)
                {
                    return this.Components[0].PayableRate;
                }

                return this.Components.Sum(x => x.PayableRate);
            }

            /// <summary>
            /// Sums the charged rates instead, so components 10 and 5 give 15; CalculateTaxAmounts
            /// uses this as the tax-inclusive divisor base.
            /// </summary>
            public decimal GetEffectiveRate()
            {
                if (this.Components == null)
                {
                    return 0M;
                }

                if (this.Components.Length == 0)
                {
                    return 0M;
                }

                if (this.Components.Length == 1)
                {
                    return this.Components[0].Rate;
                }

                return this.Components.Sum(x => x.Rate);
            }

            /// <summary>
            /// One rate within a tax code: Rate is what invoices charge and PayableRate what is
            /// owed. In codes built by GetActiveTaxCodes the two are equal except for flat rate
            /// codes.
            /// </summary>
            public sealed class Component
            {
                public string Name;
                public decimal PayableRate;
                public decimal Rate;
                public bool Obsolete_IsCompound; // Obsolete
            }
        }
    }
}
