using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Manager.Model.Enums;

namespace Manager.Model
{
    /// <summary>A stored tax report: the kind (its TaxReport's UUID), the period and the accounting basis.</summary>
    public sealed class CustomTaxReport : Object
    {
        public Guid Type;
        public DateTime From;
        public DateTime To;
        public AccountingBasis AccountingBasis;
        public string Description;
    }

    /// <summary>What a tax report reads of the tax audit: one account's lines under one of its tax codes, sales (negated
    /// to positive) and purchases, without tax and their tax.</summary>
    public sealed class TaxTransaction
    {
        public TaxCodes.MasterTaxCode TaxCode;
        public decimal TaxExclusivePurchases;
        public decimal TaxOnPurchases;
        public decimal TaxExclusiveSales;
        public decimal TaxOnSales;
        /// <summary>The account is no profit and loss account (the purchase of an asset).</summary>
        public bool IsCapitalAccount;
    }

    /// <summary>A tax report definition (each kind derives from this directly): its tax codes, and the lines it totals
    /// from the taxed transactions of a period.</summary>
    public abstract class TaxReport
    {
        public abstract Guid UUID { get; }
        public abstract string Name { get; }
        public abstract TaxCodes.MasterTaxCode[] TaxCodesInUse { get; }

        /// <summary>The report's lines (label and amount) from the transactions under its tax codes.</summary>
        protected abstract (string Label, decimal Amount)[] GetLines(TaxTransaction[] transactions);

        string business;
        DateTime from, to;
        bool accrualBasis;
        (string Label, decimal Amount)[] lines = new (string, decimal)[0];

        public void GenerateFromTaxSummary(string businessName, DateTime from, DateTime to, bool accrualBasis, TaxTransaction[] transactions)
        {
            (business, this.from, this.to, this.accrualBasis) = (businessName, from, to, accrualBasis);
            lines = GetLines(transactions);
        }

        public string GetHtml()
        {
            var html = new StringBuilder();
            html.Append("<h2>" + WebUtility.HtmlEncode(Name) + "</h2>");
            html.Append("<div>" + WebUtility.HtmlEncode(business) + "</div>");
            html.Append("<div>" + from.ToString("d") + " – " + to.ToString("d") + " (" + (accrualBasis ? "Accrual basis" : "Cash basis") + ")</div>");
            html.Append("<table class=\"table\">");
            foreach (var (label, amount) in lines)
                html.Append("<tr><td>" + WebUtility.HtmlEncode(label) + "</td><td style=\"text-align: right\">" + amount.ToString("#,##0.00") + "</td></tr>");
            html.Append("</table>");
            return html.ToString();
        }
    }

    /// <summary>The VAT return over the in-built VAT codes: VAT due on sales, reclaimed on purchases, the net to pay, and
    /// the sales and purchases without VAT.</summary>
    public sealed class VatReturn : TaxReport
    {
        public override Guid UUID => new Guid("4f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f01");
        public override string Name => "VAT Return";
        public override TaxCodes.MasterTaxCode[] TaxCodesInUse => new[] { TaxCodes.VatStandardRate, TaxCodes.VatReducedRate, TaxCodes.VatZeroRate };

        protected override (string, decimal)[] GetLines(TaxTransaction[] transactions)
        {
            var due = transactions.Sum(x => x.TaxOnSales);
            var reclaimed = transactions.Sum(x => x.TaxOnPurchases);
            return new[]
            {
                ("VAT due on sales", due),
                ("VAT reclaimed on purchases", reclaimed),
                ("Net VAT to pay", due - reclaimed),
                ("Total sales excluding VAT", transactions.Sum(x => x.TaxExclusiveSales)),
                ("Total purchases excluding VAT", transactions.Sum(x => x.TaxExclusivePurchases)),
            };
        }
    }
}
