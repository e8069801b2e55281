using System;
using System.ComponentModel.DataAnnotations;

namespace Manager.Model
{
    // What a business's settings index and reports index offer, and the settings pages they lead to.

    /// <summary>Which reports the reports index shows (CustomizeReports): one field a report that can be switched off,
    /// each on until switched off. The balance sheet and the profit and loss statement always show.</summary>
    public sealed class Reports : Object
    {
        public bool StartingBalances = true;
        public bool CashSummary = true;
        public bool CashAccountSummary = true;
        public bool StatementOfChangesInCapitalAccounts = true;
        public bool TrackingExceptionReport = true;
        public bool ForeignCurrencyRevaluationWorksheet = true;
        public bool CustomTaxReports = true;
        public bool CustomerStatements = true;
        public bool WorkInProgress = true;
        public bool SupplierStatements = true;
        public bool PayslipDeductionsSummary = true;
        public bool PayslipContributionsSummary = true;
        public bool InventoryQuantityMovement = true;
        public bool InventoryPriceList = true;
        public bool InventoryRevaluationWorksheet = true;
        public bool InventoryQuantityByLocation = true;
        public bool InventoryValueMovement = true;
        public bool InvestmentRevaluationWorksheet = true;
        public bool InvestmentSummary = true;
    }

    // The settings pages the settings index names whose models no page reads further: a model-built form each.

    public sealed class EmailSettings : Object
    {
    }

    public sealed class DateAndNumberFormat : Object
    {
    }

    public sealed class LegacyFeatures : Object
    {
    }

    /// <summary>Obsolete: balances recalculated as they roll (foreign currencies, investments); its form shows while either is on.</summary>
    public sealed class DynamicRollingRecalculations : Object
    {
        public bool ForeignCurrencies;
        public bool Investments;
    }

    /// <summary>The subject and body of the email one kind of document is sent with (the older templates: one object a
    /// kind, kept under the kind's key in Manager.Serialization).</summary>
    public sealed class EmailTemplate : Object
    {
        public string Subject;
        public string Body;
    }

    /// <summary>A report of the business's own layout; published ones show in the reports index.</summary>
    public sealed class ReportTransformation2 : Object
    {
        [Required]
        public string Name;
        public bool Published;

        public override string ToString() => Name;
    }

    // The objects of the settings lists the index names (report transformation labels, reporting categories, customer
    // portals, cash flow statement groups, forecasts) and of the tabs' plain pages (sales orders, delivery notes,
    // purchase quotes): no page reads a member of them.

    public sealed class ReportTransformationLabel : Object
    {
    }

    public sealed class PayslipEarningsItemReportingCategory : Object
    {
    }

    public sealed class PayslipDeductionItemReportingCategory : Object
    {
    }

    public sealed class PayslipContributionItemReportingCategory : Object
    {
    }

    public sealed class CustomerPortal : Object
    {
    }

    public sealed class CashFlowStatementGroup : Object
    {
    }

    public sealed class Forecast : Object
    {
    }

    public sealed class SalesOrder : Object
    {
    }

    public sealed class DeliveryNote : Object
    {
    }

    public sealed class PurchaseQuote : Object
    {
    }

    /// <summary>A balance sheet kept with the date it is at.</summary>
    public sealed class BalanceSheet : Object
    {
        public DateTime Date;
    }

    /// <summary>A profit and loss statement kept with its period.</summary>
    public sealed class ProfitAndLossStatement : Object
    {
        public DateTime From;
        public DateTime To;
    }
}

namespace Manager.Model.Obsolete
{
    /// <summary>Settings objects of older versions that the reports index deletes when it finds them.</summary>
    public sealed class ObsoleteSingleton : Object
    {
    }
}

namespace Manager.Model.Obsolete.Obsolete74
{
    public sealed class ReportTransformation : Object
    {
    }
}
