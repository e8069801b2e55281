using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model.Enums;

namespace Manager.Model
{
    /// <summary>A tax code of the business's own (ManagerServer.Extensions.TaxCodes reads it as its components): its rates in
    /// percent, one component for a fixed rate, several (each a name and a rate) otherwise.</summary>
    public sealed class TaxCode : Object
    {
        public string Name;
        public TaxRateType TaxRateType;
        public Component[] Components;

        public sealed class Component
        {
            public string Name;
            public decimal Rate;
        }

        /// <summary>The tax on an amount under one name: the component's (the code's where it has none).</summary>
        public sealed class TaxAmount
        {
            public string Code;
            public decimal Amount;
        }

        IEnumerable<Component> GetComponents() => (Components ?? new Component[0]).Where(x => x != null);

        /// <summary>The whole rate in percent: the sum of the components'.</summary>
        public decimal GetTaxRate() => GetComponents().Sum(x => x.Rate);

        /// <summary>The tax on an amount for each component with a rate, rounded to the decimals: added to the amount,
        /// or taken out of it when it includes tax (120 at 20% includes 20).</summary>
        public TaxAmount[] CalculateTaxAmounts(decimal amount, int decimals, bool amountIncludesTax)
        {
            var rate = GetTaxRate();
            return GetComponents().Where(x => x.Rate != 0).Select(x => new TaxAmount
            {
                Code = x.Name ?? Name,
                Amount = Math.Round(amountIncludesTax ? amount / (100 + rate) * x.Rate : amount / 100 * x.Rate, decimals, MidpointRounding.AwayFromZero),
            }).ToArray();
        }

        public override string ToString() => Name;
    }

    /// <summary>An in-built tax code the business uses: its key is the master code's (TaxCodes.MasterTaxCodes).</summary>
    public sealed class InBuiltTaxCode : Object
    {
        public override string ToString() => TaxCodes.MasterTaxCodes.FirstOrDefault(x => x.Key == Key)?.Code;
    }

    /// <summary>The in-built tax codes a business can take into use, and the tax reports over them name.</summary>
    public static class TaxCodes
    {
        public sealed class MasterTaxCode
        {
            public Guid Key;
            public string Code;
            public decimal Rate;
        }

        public static readonly MasterTaxCode VatStandardRate = new MasterTaxCode { Key = new Guid("3f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f01"), Code = "VAT 20%", Rate = 20 };
        public static readonly MasterTaxCode VatReducedRate = new MasterTaxCode { Key = new Guid("3f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f02"), Code = "VAT 5%", Rate = 5 };
        public static readonly MasterTaxCode VatZeroRate = new MasterTaxCode { Key = new Guid("3f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f03"), Code = "VAT 0%", Rate = 0 };

        public static readonly MasterTaxCode[] MasterTaxCodes = { VatStandardRate, VatReducedRate, VatZeroRate };
    }

    /// <summary>A tax code of the UK VAT flat rate scheme: VAT is charged at VatRate, and the tax payable is FlatRate
    /// percent of the amount with VAT.</summary>
    public sealed class CountryUnitedKingdomVatFlatRateTaxCode : Object
    {
        public string Name;
        public decimal VatRate;
        public decimal FlatRate;

        public override string ToString() => Name;
    }
}
