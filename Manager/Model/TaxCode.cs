using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model.Enums;

namespace Manager.Model
{
    /// <summary>A tax code lines name: one fixed rate in percent, or several components (each a name and a rate).</summary>
    public sealed class TaxCode : Object
    {
        public string Name;
        public TaxRateType TaxRateType;
        public decimal Rate;
        public Component[] Components;

        public sealed class Component
        {
            public string Name;
            public decimal Rate;
        }

        /// <summary>The tax on an amount under one name: the code's name (fixed rate) or the component's.</summary>
        public sealed class TaxAmount
        {
            public string Code;
            public decimal Amount;
        }

        IEnumerable<Component> GetComponents() =>
            TaxRateType == TaxRateType.Multiple ? Components ?? new Component[0] : new[] { new Component { Name = Name, Rate = Rate } };

        /// <summary>The whole rate in percent: the fixed rate or the sum of the components'.</summary>
        public decimal GetTaxRate() => GetComponents().Sum(x => x.Rate);

        /// <summary>The tax on an amount for each component with a rate, rounded to the decimals: added to the amount,
        /// or taken out of it when it includes tax (120 at 20% includes 20).</summary>
        public TaxAmount[] CalculateTaxAmounts(decimal amount, int decimals, bool amountIncludesTax)
        {
            var rate = GetTaxRate();
            return GetComponents().Where(x => x.Rate != 0).Select(x => new TaxAmount
            {
                Code = x.Name,
                Amount = Math.Round(amountIncludesTax ? amount / (100 + rate) * x.Rate : amount / 100 * x.Rate, decimals, MidpointRounding.AwayFromZero),
            }).ToArray();
        }

        /// <summary>The rate of the tax payable on a line (the ledger splits it off): the whole rate.</summary>
        public decimal GetPayableRateRate() => GetTaxRate();

        /// <summary>The tax payable included in a line's amount (the ledger's lines hold amounts with tax), a component
        /// each: its name and amount.</summary>
        public IEnumerable<(string, decimal)> CalculatePayableTaxAmounts(decimal amount, int decimals) =>
            CalculateTaxAmounts(amount, decimals, true).Select(x => (x.Code, x.Amount));
    }
}
