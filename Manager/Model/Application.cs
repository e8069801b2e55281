using System;
using System.Linq;

namespace Manager.Model
{
    // The objects of the application's own store (Guid.Empty): businesses, users, preferences.

    public sealed class Business : Object
    {
        public string Name;
    }

    public enum UserType
    {
        Administrator,
        Root,
        Free,
        Restricted,
        ReadOnly,
    }

    public sealed class User : Object
    {
        public string Name;
        public string Username;
        public string Password;
        public string Session;
        public UserType Type;
        public Guid[] Businesses;
    }

    public enum AccessType
    {
        None,
        Write,
        FullAccess,
        CustomAccess,
        ReadWriteCustom,
        PartialAccess,
        NotPermitted,
        Restricted,
        RestrictedAccess,
    }

    public enum PermittedActions
    {
        View_Create_Update_Delete,
        View_Create_Update,
        View_Create,
        View,
        AddUpdateRead,
        AddAndRead,
        Read,
    }

    /// <summary>What a user may do in one business (UserPermissionForm).</summary>
    public sealed class UserPermissions : Object
    {
        public Guid User;
        public Guid Business;
        public AccessType AccessType;
        public PermittedActions PermittedActions;
        public bool BankAccounts;
        public Guid[] BankAccounts2;
        public bool CashAccounts;
        public Guid[] CashAccounts2;
        public bool Reports;
        public bool Settings;
        // The tabs, reports and settings granted (custom access): a field each, named as the entry.
        public bool Summary, BankAndCashAccounts, Receipts, Payments, InterAccountTransfers, Customers, SalesQuotes;
        public bool SalesOrders, SalesInvoices, CreditNotes, DeliveryNotes, BillableTime, Suppliers, PurchaseQuotes;
        public bool PurchaseOrders, PurchaseInvoices, DebitNotes, GoodsReceipts, InventoryItems, InventoryTransfers;
        public bool InventoryWriteOffs, ProductionOrders, Employees, Payslips, ExpenseClaims, FixedAssets;
        public bool IntangibleAssets, CapitalAccounts, SpecialAccounts, JournalEntries, BalanceSheet;
        public bool ProfitAndLossStatement, CashSummary, CashAccountSummary, StatementOfChangesInCapitalAccounts;
        public bool TrackingExceptionReport, ForeignCurrencyRevaluationWorksheet, CustomTaxReports;
        public bool CustomerStatements, WorkInProgress, SupplierStatements, PayslipDeductionsSummary;
        public bool PayslipContributionsSummary, InventoryQuantityMovement, InventoryPriceList;
        public bool InventoryRevaluationWorksheet, InventoryQuantityByLocation, InventoryValueMovement;
        public bool InvestmentRevaluationWorksheet, InvestmentSummary, BusinessDetails, EmailSettings;
        public bool ChartOfAccounts, CustomFields, NonInventoryItems, BusinessLogo, TaxCodes, CapitalSubaccounts;
        public bool Divisions, ExchangeRates, BaseCurrency, ExpenseClaimPayers, PayslipItems, EmailTemplates;
        public bool RecurringSalesInvoices, RecurringPurchaseInvoices, LockDate, InventoryKits, RecurringPayslips;
        public bool Themes, InventoryLocations, FormDefaults, RecurringJournalEntries, ForeignCurrencies;
        public bool ControlAccounts, DateAndNumberFormat, ReceiptRules, PaymentRules, CustomerPortals;
        public bool CashFlowStatementGroups, ReportTransformations, Extensions, ReportingCategories, LegacyFeatures;
        public bool Forecasts, Footers, StartingBalances;

        /// <summary>The bank and cash accounts a user with custom permissions is kept to; none: no such restriction.</summary>
        public Guid[] GetBankCashAccounts() => AccessType != AccessType.CustomAccess ? new Guid[0]
            : (BankAccounts2 ?? new Guid[0]).Concat(CashAccounts2 ?? new Guid[0]).ToArray();
    }

    /// <summary>The language preference: Key is Serialization.Language, Value the language name.</summary>
    public sealed class Language : Object
    {
        public string Value;
    }

    public sealed class Logo : Object
    {
        public string ContentType;
        public byte[] Content;
    }

}

namespace Manager.Model
{
    /// <summary>The number format preference: Value is the name of the culture whose separators are used.</summary>
    public sealed class NumberFormat : Object
    {
        public string Value;
    }

    /// <summary>The date format preference: Value is the short date pattern.</summary>
    public sealed class DateFormat : Object
    {
        public string Value;
    }

    /// <summary>The time zone preference: the offset from UTC in minutes.</summary>
    public sealed class Timezone : Object
    {
        public int Value;
    }
}
