using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Manager.Model.Attributes;
using Manager.Model.Enums;

namespace Manager.Model
{
    // The objects of one business: accounts, contacts and transactions. The ledger
    // (Manager.Query.GeneralLedger) is computed from them.

    /// <summary>An object of a business known by its name (and code): what a posting's sub-account is.</summary>
    public abstract class NamedObject : Object
    {
        public virtual string GetCodeAndName() => ToString();
    }

    /// <summary>A bank or a cash account.</summary>
    public abstract class BankOrCashAccount : NamedObject
    {
    }

    public sealed partial class BankAccount : BankOrCashAccount
    {
        [Required]
        public string Name;
        public string Code;
        public Guid? Currency;
        public bool HasStartingBalance;
        public decimal StartingBalance;
        public decimal? CreditLimit;
        /// <summary>The control account the bank account is kept in (the default Cash at Bank when not set).</summary>
        public Guid? ControlAccount;
        public bool Inactive;
        public Dictionary<Guid, string> CustomFields;

        public override string GetCodeAndName() => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;

        public override string ToString() => Name;
    }

    public sealed partial class CashAccount : BankOrCashAccount
    {
        [Required]
        public string Name;
        public string Code;
        public Guid? Currency;
        public decimal StartingBalance;
        public bool Inactive;
        /// <summary>The flag of the bank account this one was converted from (the form shows none).</summary>
        [ScaffoldColumn(false)]
        public bool HasStartingBalance;
        public Dictionary<Guid, string> CustomFields;

        public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;

        public override string GetCodeAndName() => NameWithCode;

        public override string ToString() => Name;
    }

    public sealed partial class Customer : NamedObject
    {
        [Required]
        public string Name;
        public string Code;
        public string BillingAddress;
        public string Email;
        public string Telephone;
        public string BusinessIdentifier;
        public decimal? CreditLimit;
        public Guid? Currency;
        /// <summary>The trade control account the customer's balance is kept in (the default one when not set).</summary>
        [References(typeof(BalanceSheetAccount))]
        public Guid? ControlAccount;
        public bool Inactive;
        public Dictionary<Guid, string> CustomFields;
        /// <summary>The customer's advance payment as at the start date (a credit to the customer; its own form).</summary>
        [ScaffoldColumn(false)]
        public decimal StartingBalance;

        /// <summary>The control account of this customer among the business's trade control accounts, or null for the default.</summary>
        public Guid? GetControlAccount(ISet<Guid> controlAccounts) =>
            ControlAccount != null && controlAccounts.Contains(ControlAccount.Value) ? ControlAccount : null;

        public override string ToString() => Name;
    }

    public sealed partial class Supplier : NamedObject
    {
        [Required]
        public string Name;
        public string Code;
        public string Address;
        public string Email;
        public string Telephone;
        public Guid? Currency;
        [References(typeof(BalanceSheetAccount))]
        public Guid? ControlAccount;
        public bool Inactive;
        public Dictionary<Guid, string> CustomFields;
        public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;
        /// <summary>The advance payment made to the supplier as at the start date (a debit to the supplier; its own form).</summary>
        [ScaffoldColumn(false)]
        public decimal StartingBalance;

        /// <summary>The control account of this supplier among the business's payables control accounts, or null for the default.</summary>
        public Guid? GetControlAccount(ISet<Guid> controlAccounts) =>
            ControlAccount != null && controlAccounts.Contains(ControlAccount.Value) ? ControlAccount : null;

        public override string ToString() => Name;
    }

    /// <summary>The settings a business uses (CustomizeSettings: a field an entry of the settings index, each on until
    /// switched off); printed documents carry the business logo while BusinessLogo is on.</summary>
    public sealed class Settings : Object
    {
        public bool BusinessLogo = true, BusinessDetails = true, EmailSettings = true, ChartOfAccounts = true;
        public bool CustomFields = true, NonInventoryItems = true, TaxCodes = true, CapitalSubaccounts = true;
        public bool Divisions = true, ExchangeRates = true, BaseCurrency = true, ExpenseClaimPayers = true;
        public bool PayslipItems = true, EmailTemplates = true, RecurringSalesInvoices = true;
        public bool RecurringPurchaseInvoices = true, LockDate = true, InventoryKits = true, RecurringPayslips = true;
        public bool Themes = true, InventoryLocations = true, FormDefaults = true, RecurringJournalEntries = true;
        public bool ForeignCurrencies = true, ControlAccounts = true, DateAndNumberFormat = true;
        public bool UserPermissions = true, ReceiptRules = true, PaymentRules = true, CustomerPortals = true;
        public bool CashFlowStatementGroups = true, ReportTransformations = true, Extensions = true;
        public bool ReportingCategories = true, LegacyFeatures = true, Forecasts = true, Footers = true;
    }

    /// <summary>The layout of printed documents for window-faced envelopes.</summary>
    public sealed class WindowFacedEnvelope : Object
    {
    }

    /// <summary>Inventory items (the bill of materials) made into a finished item: the manufacturing order its pages make,
    /// which the batch page names a production order.</summary>
    public class ProductionOrder : Object
    {
        public DateTime Date;
        public string Description;
        /// <summary>The finished item and how many are made (none: 1).</summary>
        public Guid? OutputInventoryItem;
        public long? Qty;
        public Item[] InputItems;

        public sealed class Item
        {
            public long? Qty;
            public Guid? InventoryItem;
        }

        public override string ToString() => string.Join(" ", new[] { Date.ToString("yyyy-MM-dd"), Description }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }

    public sealed class ManufacturingOrder : ProductionOrder
    {
    }

    [ComputedObservable(Name = "FormattedOpeningBalanceTotal", Function = "return ((parseFloat(self.OpeningBalanceQty()) || 0) * (parseFloat(self.OpeningBalanceUnitPrice()) || 0)).toFixed(2);")]
    public sealed partial class InventoryItem : Object
    {
        public string Code;
        [Required]
        public string Name;
        public string Description;
        public string UnitName;
        public decimal? PurchasePrice;
        public decimal? SalePrice;
        /// <summary>The tax code a sales line of this item starts with.</summary>
        public Guid? TaxCode;
        public Guid? TrackingCode;
        /// <summary>The inventory control account the item is kept in (the default one when not set).</summary>
        [References(typeof(BalanceSheetAccount))]
        public Guid? ControlAccount;
        public bool Inactive;
        public Dictionary<Guid, string> CustomFields;
        /// <summary>The quantity on hand as at the start date and its unit cost (their own form).</summary>
        [ScaffoldColumn(false)]
        public decimal OpeningBalanceQty;
        [ScaffoldColumn(false)]
        public decimal OpeningBalanceUnitPrice;

        /// <summary>The account a sale of this item posts its income to.</summary>
        public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;

        public Guid GetIncomeAccount() => ChartOfAccounts.InventorySales;

        /// <summary>The account a purchase of this item posts to (the ledger keeps items on hand there).</summary>
        public Guid GetAssetAccount() => ChartOfAccounts.InventoryOnHand;

        /// <summary>The control account of this item among the business's inventory control accounts, or null for the default.</summary>
        public Guid? GetControlAccount(ISet<Guid> controlAccounts) =>
            ControlAccount != null && controlAccounts.Contains(ControlAccount.Value) ? ControlAccount : null;

        public string GetName() => Name;

        public override string ToString() => (string.IsNullOrWhiteSpace(Code) ? "" : Code + " - ") + Name;
    }

    /// <summary>An account of the chart of accounts (balance sheet side).</summary>
    /// <summary>The built-in retained earnings account as a type (its key, Serialization.BalanceSheetRetainedEarningsAccount, is the account's).</summary>
    public sealed class BalanceSheetRetainedEarningsAccount : Object
    {
    }

    public sealed partial class BalanceSheetAccount : Object, Query.GeneralLedger.IBalanceSheetAccount
    {
        public string Name;
        public string Code;
        public bool Inactive;
        public bool ControlAccount;
        public ControlAccountType? ControlAccountType;
        public Guid? Group;
        public int? Position;
        /// <summary>The starting balance, unsigned; its type says whether it is a debit or a credit.</summary>
        public decimal OpeningBalance;
        public OpeningBalanceType OpeningBalanceType;

        public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;

        Guid Query.GeneralLedger.IGeneralLedgerAccount.Key => Key;
        string Query.GeneralLedger.IGeneralLedgerAccount.Name => Name;
        ChartOfAccountsCategory Query.GeneralLedger.IGeneralLedgerAccount.Category => ChartOfAccountsCategory.Assets;
        string Query.GeneralLedger.IGeneralLedgerAccount.GetCodeAndName() => NameWithCode;

        public override string ToString() => Name;
    }

    /// <summary>A theme: a Liquid template the printable sheets of the business can be written with.</summary>
    public sealed class PrintTemplate : Object
    {
        public string Name;
        public string Template;

        public override string ToString() => Name;
    }

    /// <summary>A control account of the balance sheet the user added (its sub-accounts are the objects posted to it).</summary>
    /// <summary>A built-in balance sheet account's own name, code, group, tax code and starting balance (its key is the built-in account's).</summary>
    public sealed partial class BalanceSheetControlAccount : Object
    {
        public string Name;
        public string Code;
        public Guid? Group;
        public Guid? TaxCode;
        public bool HasStartingBalance;
        public StartingBalanceType StartingBalanceType;
        public decimal StartingBalance;

        public override string ToString() => Name;
    }

    public sealed class ProfitAndLossStatementControlAccount : Object
    {
        public string Name;
        public string Code;
        public Guid? Group;
        public Guid? TaxCode;

        public override string ToString() => Name;
    }

    /// <summary>An account of the chart of accounts (profit and loss side).</summary>
    public sealed class ProfitAndLossStatementAccount : Object, Query.GeneralLedger.IGeneralLedgerAccount
    {
        public string Name;
        public string Code;
        public bool Inactive;

        public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;

        Guid Query.GeneralLedger.IGeneralLedgerAccount.Key => Key;
        string Query.GeneralLedger.IGeneralLedgerAccount.Name => Name;
        ChartOfAccountsCategory Query.GeneralLedger.IGeneralLedgerAccount.Category => ChartOfAccountsCategory.Income;
        string Query.GeneralLedger.IGeneralLedgerAccount.GetCodeAndName() => NameWithCode;

        public override string ToString() => Name;
    }

    public sealed class TransactionLine
    {
        [References(typeof(ProfitAndLossStatementAccount))]
        public Guid? Account;
        [References(typeof(InventoryItem))]
        public Guid? Item;
        public string Description;
        public decimal? Qty;
        public decimal Amount;
        [References(typeof(TaxCode))]
        public Guid? TaxCode;
        public decimal? DiscountAmount;
        /// <summary>A discount in percent (no form sets it yet, so the model-built forms show no column).</summary>
        [ScaffoldColumn(false)]
        public decimal? Discount;
        [ScaffoldColumn(false)]
        public Dictionary<Guid, string> CustomFields;
        /// <summary>The discount in percent, the unit price of a sales and of a purchase line, under the names the newer
        /// pages give them.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public decimal DiscountPercentage { get => Discount ?? 0; set => Discount = value; }
        [Newtonsoft.Json.JsonIgnore]
        public decimal SalesUnitPrice { get => Amount; set => Amount = value; }
        [Newtonsoft.Json.JsonIgnore]
        public decimal PurchaseUnitPrice { get => Amount; set => Amount = value; }
        [References(typeof(TrackingCode))]
        public Guid? TrackingCode;
        /// <summary>On a line whose account is a member (capital accounts): the member's sub-account (the bank rules set it).</summary>
        [ScaffoldColumn(false)]
        public Guid? MemberAccount;
        /// <summary>The invoice a cash receipt's or payment's line settles (set by their forms; the model-built forms show no column).</summary>
        [ScaffoldColumn(false)]
        public Guid? Invoice;
        /// <summary>The key a line posted to billable expenses is kept under until it is billed.</summary>
        [ScaffoldColumn(false)]
        public Guid? Disbursement;
        /// <summary>On a line posted to disbursements recoverable: the customer the cost is recharged to.</summary>
        [References(typeof(Customer))]
        public Guid? Customer;
        /// <summary>Whether the disbursement is invoiced (on which sales invoice) or written off (when); set on its own form.</summary>
        [ScaffoldColumn(false)]
        public DisbursementStatus DisbursementStatus;
        [ScaffoldColumn(false)]
        public Guid? DisbursementSalesInvoice;
        [ScaffoldColumn(false)]
        public DateTime? DisbursementWriteOffDate;
        /// <summary>The invoice an overpaying line settled before the overpayment repair unlinked it (SalesInvoices).</summary>
        [ScaffoldColumn(false)]
        public Guid? Obsolete_Invoice;
        /// <summary>The inventory item, supplier and fixed asset the invoices' and debit notes' lines as transactions
        /// (ManagerServer.Extensions.*InvoiceExtensions) carry; no form sets them.</summary>
        [ScaffoldColumn(false)]
        public Guid? InventoryItem;
        [ScaffoldColumn(false)]
        public Guid? Supplier;
        [ScaffoldColumn(false)]
        public Guid? FixedAsset;

        public TransactionLine Clone() => (TransactionLine)MemberwiseClone();

        /// <summary>Keys each line posted to disbursements recoverable as a disbursement (the forms post no key): a line in
        /// the place of a stored one recharged to the same customer keeps its key, status, invoice and write-off date.</summary>
        public static void KeyDisbursements(TransactionLine[] lines, TransactionLine[] stored)
        {
            for (var i = 0; i < (lines?.Length ?? 0); i++)
                if (lines[i].Account == ChartOfAccounts.DisbursementsRecoverable && lines[i].Disbursement == null)
                {
                    var s = stored != null && i < stored.Length && stored[i].Disbursement != null && stored[i].Account == lines[i].Account && stored[i].Customer == lines[i].Customer ? stored[i] : null;
                    (lines[i].Disbursement, lines[i].DisbursementStatus, lines[i].DisbursementSalesInvoice, lines[i].DisbursementWriteOffDate) =
                        s != null ? (s.Disbursement, s.DisbursementStatus, s.DisbursementSalesInvoice, s.DisbursementWriteOffDate) : (Guid.NewGuid(), DisbursementStatus.Uninvoiced, null, null);
                }
        }
    }

    public sealed partial class SalesInvoice : Object
    {
        public DateTime IssueDate;
        public DateTime? DueDate;
        public string Reference;
        /// <summary>The customer invoiced.</summary>
        [Required, References(typeof(Customer))]
        public Guid? To;
        public string BillingAddress;
        public string Description;
        public string PurchaseOrderNumber;
        /// <summary>The quote the invoice was made from (set by the invoices made from billable time and disbursements).</summary>
        [ScaffoldColumn(false)]
        public string SalesQuoteNumber;
        /// <summary>A short summary the invoice is listed under.</summary>
        public string InvoiceSummary;
        public Guid? Currency;
        public TransactionLine[] Lines;
        public string Notes;
        /// <summary>The footer the invoice's view ends with.</summary>
        [References(typeof(SalesInvoiceFooter))]
        public Guid? Footer;
        public Dictionary<Guid, string> CustomFields;
        /// <summary>Copied into a recurring sales invoice made from this one (no sales invoice page sets them yet).</summary>
        [ScaffoldColumn(false)]
        public bool AmountsIncludeTax;
        [ScaffoldColumn(false)]
        public Enums.RoundingMethod RoundingMethod;
        /// <summary>Paid but for EarlyPaymentDiscountPercentage of its total within EarlyPaymentDiscountDays of its issue
        /// date, the rest is a discount the pending early payment discounts page credits.</summary>
        public bool EarlyPaymentDiscount;
        public int? EarlyPaymentDiscountDays;
        public decimal? EarlyPaymentDiscountPercentage;
        /// <summary>Charged monthly, LatePaymentFeesPercentage of what is still due for each month it is overdue (the
        /// pending late payment fees page charges them).</summary>
        public Enums.LatePaymentFees LatePaymentFees;
        public decimal? LatePaymentFeesPercentage;

        public DateTime? GetDueDate() => DueDate;

        public override string ToString() => "#" + Reference;
    }

    public sealed class SalesQuote : Object
    {
        public DateTime IssueDate;
        public DateTime? ExpiryDate;
        public string Reference;
        [Required, References(typeof(Customer))]
        public Guid? Customer;
        public string BillingAddress;
        /// <summary>A short summary the quote is listed under (earlier ones are offered as you type).</summary>
        public string QuoteSummary;
        public Guid? Currency;
        public TransactionLine[] Lines;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;

        public override string ToString() => "#" + Reference;
    }

    public sealed class PurchaseOrder : Object
    {
        public DateTime Date;
        public DateTime? DeliveryDate;
        public string Reference;
        [Required, References(typeof(Supplier))]
        public Guid? Supplier;
        public string DeliveryAddress;
        public string Description;
        public Guid? Currency;
        public TransactionLine[] Lines;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;

        public string GetCodeAndName() => ToString();

        public override string ToString() => "#" + Reference;
    }

    /// <summary>A purchase invoice issued on a schedule: the invoice's fields and when the next one is due.</summary>
    public sealed class RecurringPurchaseInvoice : Object
    {
        public DateTime? NextIssueDate;
        public int? Interval;
        public Enums.Period PeriodType;
        public Enums.ExpirationType ExpirationType;
        public DateTime? UntilDate;
        [References(typeof(Supplier))]
        public Guid? Supplier;
        public string Reference;
        public string Description;
        public TransactionLine[] Lines;
    }

    /// <summary>A sales invoice template issued every PeriodNumber periods from NextInvoice on.</summary>
    public sealed class RecurringSalesInvoice : Object
    {
        public DateTime? NextInvoice;
        public int? PeriodNumber;
        public Enums.Period PeriodType;
        public int? DueDateDays;
        public Enums.LatePaymentFees LatePaymentFees;
        public decimal? LatePaymentFeesPercentage;
        [References(typeof(Customer))]
        public Guid? To;
        public string BillingAddress;
        public string InvoiceSummary;
        public TransactionLine[] Lines;
        public bool Discount;
        public Enums.DiscountType DiscountType;
        public bool AmountsIncludeTax;
        public bool Rounding;
        public Enums.RoundingMethod RoundingMethod;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;
    }

    public sealed partial class PurchaseInvoice : Object
    {
        public DateTime IssueDate;
        public DateTime? DueDate;
        public string Reference;
        /// <summary>The supplier who invoiced.</summary>
        [Required, References(typeof(Supplier))]
        public Guid? From;
        public string Description;
        public string PurchaseOrderNumber;
        public Guid? Currency;
        public TransactionLine[] Lines;
        public bool AmountsIncludeTax;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;
        /// <summary>What was owed on the invoice as at the start date (a credit to the supplier; its own form).</summary>
        [ScaffoldColumn(false)]
        public decimal ConversionBalance;
        /// <summary>The invoice's lines take discounts (set by the repair page where a line has one).</summary>
        [ScaffoldColumn(false)]
        public bool Discount;

        public DateTime? GetDueDate() => DueDate;

        public override string ToString() => "#" + Reference;
    }

    public sealed partial class BankReceipt : Object
    {
        public DateTime Date;
        public string Reference;
        /// <summary>None: suspense (the bank transactions list shows it so).</summary>
        [References(typeof(BankAccount))]
        public Guid? BankAccount;
        public string Payer;
        /// <summary>The customer paying, where the receipt settles a customer's balance.</summary>
        [References(typeof(Customer))]
        public Guid? Customer;
        /// <summary>The invoice paid, where the receipt settles one.</summary>
        [References(typeof(SalesInvoice))]
        public Guid? SalesInvoice;
        public string Description;
        public TransactionLine[] Lines;
        public BankClearStatus BankClearStatus;
        public DateTime? BankClearDate;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;
        /// <summary>The inventory location the transaction keeps when its account is converted into a cash account (the form shows none).</summary>
        [ScaffoldColumn(false), References(typeof(InventoryLocation))]
        public Guid? InventoryLocation;

        /// <summary>The account debited: the bank account, as the uncategorized receipts name it.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid? DebitAccount { get => BankAccount; set => BankAccount = value; }
    }

    public sealed partial class BankPayment : Object
    {
        public DateTime Date;
        public string Reference;
        /// <summary>None: suspense (the bank transactions list shows it so).</summary>
        [References(typeof(BankAccount))]
        public Guid? BankAccount;
        public string Payee;
        [References(typeof(Supplier))]
        public Guid? Supplier;
        /// <summary>The purchase invoice paid, where the payment settles one.</summary>
        [References(typeof(PurchaseInvoice))]
        public Guid? PurchaseInvoice;
        public string Description;
        public TransactionLine[] Lines;
        public BankClearStatus BankClearStatus;
        public DateTime? BankClearDate;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;
        /// <summary>The inventory location the transaction keeps when its account is converted into a cash account (the form shows none).</summary>
        [ScaffoldColumn(false), References(typeof(InventoryLocation))]
        public Guid? InventoryLocation;

        /// <summary>The account credited: the bank account, as the uncategorized payments name it.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Guid? CreditAccount { get => BankAccount; set => BankAccount = value; }
    }

    /// <summary>Money received into (paid out of) a cash account, suspense when none; each line to its account, or the
    /// receivable (payable) of the customer (supplier) it names.</summary>
    public abstract partial class CashTransaction : Object
    {
        public DateTime Date;
        public string Reference;
        [References(typeof(CashAccount))]
        public Guid? CashAccount;
        public string Description;
        public TransactionLine[] Lines;
        [References(typeof(InventoryLocation))]
        public Guid? InventoryLocation;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;
    }

    public sealed class CashReceipt : CashTransaction
    {
        public string Payer;
    }

    public sealed class CashPayment : CashTransaction
    {
        public string Payee;
    }

    /// <summary>A bank statement the books were reconciled to: the account and the statement's date.</summary>
    public sealed class BankReconciliationStatement : Object
    {
        public DateTime Date;
        [References(typeof(BankAccount))]
        public Guid? BankAccount;

        public override string ToString() => Date.ToString("yyyy-MM-dd");
    }

    /// <summary>The closing balance a bank statement shows for an account at a date.</summary>
    public sealed class AccountReconciliationBalance : Object
    {
        [References(typeof(BankAccount))]
        public Guid Account;
        public DateTime Date;
        public decimal ClosingBalance;
    }

    public sealed class CustomField : Object
    {
        public string Name;
        public Guid Type;
        public int? Position;
        public string DefaultValue;
        public bool DisplayOnList;
        public bool DisplayOnView;
        public CustomFieldStyle FieldType;
        public CustomFieldSize FieldSize;
        public string DropdownValues;
    }

    /// <summary>Costs a payer (an expense claims payer) paid for the business, to be repaid: each line to its account.</summary>
    public sealed partial class ExpenseClaim : Object
    {
        public DateTime Date;
        public string Reference;
        [Required, References(typeof(ExpenseClaimsPayer))]
        public Guid? Payer;
        public string Description;
        public TransactionLine[] Lines;
    }

    /// <summary>Time spent for a customer, billable on a later sales invoice.</summary>
    public sealed partial class BillableTimeEntry : Object
    {
        public DateTime Date;
        [References(typeof(Customer))]
        public Guid? Customer;
        public string Description;
        public int? Hours;
        public int? Minutes;
        public decimal? HourlyRate;
        public BillableTimeStatus Status;
        [References(typeof(SalesInvoice))]
        public Guid? SalesInvoice;

        public decimal GetAmount() => ((Hours ?? 0) + (Minutes ?? 0) / 60m) * (HourlyRate ?? 0);
    }

    /// <summary>No transaction dated on or before Date can be created (key Serialization.LockDate).</summary>
    public sealed class LockDate : Object
    {
        public DateTime? Date;
    }

    /// <summary>The date the books start (key Serialization.StartDate); none: the first transaction's.</summary>
    public sealed class StartDate : Object
    {
        public DateTime? Date;
    }

    /// <summary>How the summary shows the books (key Serialization.SummaryStartDate): accounting basis, account
    /// codes, and when Enabled the period from StartDate until today or EndDate.</summary>
    public sealed class SummaryStartDate : Object
    {
        public Enums.AccountingBasis AccountingBasis;
        public bool AccountCodes;
        public bool Enabled;
        public DateTime? StartDate;
        public Enums.DateType EndDateType;
        public DateTime? EndDate;
    }

    /// <summary>The name, identifier and address the business prints and sends emails under (key Serialization.BusinessDetails).</summary>
    public sealed class BusinessDetails : Object
    {
        public string BusinessName;
        public string BusinessIdentifier;
        public string BusinessContactInformation;
        public string Country;
    }

    /// <summary>The heading a new sales quote is written under (key Serialization.SalesQuoteDefaultHeading).</summary>
    public sealed class SalesQuoteDefaultHeading : Object
    {
        public string Value;
    }

    /// <summary>The notes a new sales quote starts with (key Serialization.SalesQuoteDefaultNotes).</summary>
    public sealed class SalesQuoteDefaultNotes : Object
    {
        public string Value;
    }

    /// <summary>The notes a new sales invoice starts with (key Serialization.SalesInvoiceDefaultNotes).</summary>
    public sealed class SalesInvoiceDefaultNotes : Object
    {
        public string Value;
    }

    /// <summary>The base currency of the business (key Serialization.BaseCurrency); none means amounts carry no currency.</summary>
    public sealed class BaseCurrency : Currency
    {
        public Guid? Currency;

        public override string GetCodeAndName() => Master.Currencies.Get(Currency)?.ToString();

        /// <summary>The base currency's decimals (2 without a base currency).</summary>
        public override int GetDecimalPlaces() => (Currency == null ? null : Master.Currencies.All.FirstOrDefault(x => x.Key == Currency))?.DecimalPlaces ?? 2;
    }

    /// <summary>The base or a foreign currency of the business.</summary>
    public abstract class Currency : NamedObject
    {
        public abstract int GetDecimalPlaces();

        /// <summary>An amount rounded to the currency's decimals.</summary>
        public decimal Round(decimal amount) => Math.Round(amount, GetDecimalPlaces(), MidpointRounding.AwayFromZero);
    }
}

namespace Manager.Model
{
    /// <summary>The keys of the built-in accounts of the chart of accounts (the ledger posts to them).</summary>
    public static class ChartOfAccounts
    {
        public static readonly Guid CashAtBank = Query.GeneralLedger.GeneralLedger.CashAtBank;
        public static readonly Guid CashOnHand = Query.GeneralLedger.GeneralLedger.CashOnHand;
        public static readonly Guid RetainedEarnings = Query.GeneralLedger.GeneralLedger.RetainedEarnings;
        public static readonly Guid TaxLiability = Query.GeneralLedger.GeneralLedger.TaxPayable;
        public static readonly Guid Suspense = Query.GeneralLedger.GeneralLedger.Suspense;
        public static readonly Guid AccountsReceivable = Query.GeneralLedger.GeneralLedger.AccountsReceivable;
        public static readonly Guid AccountsPayable = Query.GeneralLedger.GeneralLedger.AccountsPayable;
        /// <summary>The account starting balances are posted against: the ledger posts them to retained earnings.</summary>
        public static readonly Guid StartingBalanceEquity = Query.GeneralLedger.GeneralLedger.RetainedEarnings;
        public static readonly Guid CapitalAccounts = Query.GeneralLedger.GeneralLedger.CapitalAccounts;
        public static readonly Guid InventoryOnHand = Query.GeneralLedger.GeneralLedger.InventoryOnHand;
        // The other built-in accounts the form view model names (labels and helper keys of its references).
        public static readonly Guid InventorySales = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0a");
        public static readonly Guid BillableExpensesAssetAccount = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0b");
        public static readonly Guid BillableTimeInvoiced = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0c");
        public static readonly Guid PayrollLiabilities = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0d");
        public static readonly Guid WithholdingTax = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0e");
        public static readonly Guid SpecialAccounts = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f0f");
        public static readonly Guid EmployeeClearingAccount = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f10");
        public static readonly Guid FixedAssets = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f11");
        public static readonly Guid IntangibleAssets = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f12");
        public static readonly Guid ExpenseClaims = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f13");
        public static readonly Guid FixedAssetsAccumulatedDepreciation = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f15");
        /// <summary>Costs paid for customers, recoverable from them (the billable expenses account the cash forms key disbursements on).</summary>
        public static readonly Guid DisbursementsRecoverable = BillableExpensesAssetAccount;
        /// <summary>A sales invoice's line recharging disbursements.</summary>
        public static readonly Guid DisbursementsIncome = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f16");
        /// <summary>Disbursements written off, or recharged for less than they cost.</summary>
        public static readonly Guid UnrecoverableDisbursements = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f17");
        public static readonly Guid WorkInProgressIncome = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f18");
        /// <summary>What a sales invoice's rounding of its total adds or takes off (SalesInvoiceExtensions).</summary>
        public static readonly Guid RoundingExpense = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f24");
        // The other built-in accounts the general ledger posts to.
        /// <summary>Customers' advance payments and overpayments, until allocated to their invoices (under receivables).</summary>
        public static readonly Guid CustomerCredits = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f19");
        /// <summary>Advance payments and overpayments to suppliers, until allocated to their invoices (under payables).</summary>
        public static readonly Guid SupplierCredits = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f1a");
        public static readonly Guid AccumulatedDepreciation = FixedAssetsAccumulatedDepreciation;
        public static readonly Guid Depreciation = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f1b");
        public static readonly Guid CurrencyGainLoss = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f1c");
        public static readonly Guid WagesAndSalaries = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f1d");
        public static readonly Guid WorkInProgress = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f1e");
        public static readonly Guid WorkInProgressMovement = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f1f");
        /// <summary>A sales line of an inventory item (its income); its cost moves from inventory on hand to PurchasesInventory.</summary>
        public static readonly Guid SalesInventory = InventorySales;
        /// <summary>The cost of the inventory items sold.</summary>
        public static readonly Guid PurchasesInventory = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f20");
        public static readonly Guid GainLossOnDisposal = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f21");
        public static readonly Guid IntangibleAssetsAccumulatedAmortization = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f22");
        public static readonly Guid Amortization = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f23");
        /// <summary>The investments held (its sub-accounts are the investments, with the units of each).</summary>
        public static readonly Guid Investments = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f25");
        /// <summary>What an investment sold fetched above (below) its average cost.</summary>
        public static readonly Guid GainsOnInvestments = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f26");
        /// <summary>What late payment fees charge customers (income).</summary>
        public static readonly Guid LatePaymentFees = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f27");
        /// <summary>Time spent for customers and not yet invoiced: the work in progress account, under its customers.</summary>
        public static readonly Guid BillableTimeUnbilled = WorkInProgress;
    }

    /// <summary>Built-in items a line can name without a stored object.</summary>
    public static class InBuiltInventoryItems
    {
        public static readonly Guid FreightIn = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f14");
    }

    /// <summary>An item sales invoices are made of, at its unit price (imported a line each).</summary>
    public sealed class SalesInvoiceItem : Object
    {
        [Required]
        public string Name;
        public decimal? UnitPrice;
        public string Description;

        public override string ToString() => Name;
    }

    /// <summary>An item sold or bought that keeps no quantity; its lines post to its sale or purchase account.</summary>
    public sealed class NonInventoryItem : Object
    {
        public string Code;
        public string Name;
        public string Description;
        public bool IsSaleItem;
        public bool IsPurchaseItem;
        public Guid? SaleAccount;
        public Guid? PurchaseAccount;
        public decimal? SalePrice;
        public decimal? PurchasePrice;
        public Guid? SaleTaxCode;
        public Guid? PurchaseTaxCode;
        public Guid? TrackingCode;
        public bool Inactive;
        public string UnitName;
        public Dictionary<Guid, string> CustomFields;

        public override string ToString() => (string.IsNullOrWhiteSpace(Code) ? "" : Code + " - ") + Name;
    }

    /// <summary>Inventory items sold together as one.</summary>
    public sealed class InventoryKit : Object
    {
        public string Code;
        public string Name;
        public string Description;
        public string UnitName;
        public decimal? SalePrice;
        public Guid? TaxCode;
        public bool Inactive;

        public override string ToString() => (string.IsNullOrWhiteSpace(Code) ? "" : Code + " - ") + Name;
    }

    public sealed partial class FixedAsset : Object
    {
        public string Name;
        public Guid? ControlAccount;
        /// <summary>Disposed of on DisposalDate: its cost and depreciation then leave the books for gain or loss on disposal.</summary>
        public bool IsDisposed;
        public DateTime? DisposalDate;
        /// <summary>The asset's cost and the depreciation accumulated on it as at the start date (their own forms).</summary>
        public decimal OpeningBalanceForCost;
        public decimal OpeningBalanceForAccumulatedDepreciation;

        /// <summary>The control account of this asset among the business's fixed asset control accounts, or null for the default.</summary>
        public Guid? GetControlAccount(ISet<Guid> controlAccounts) =>
            ControlAccount != null && controlAccounts.Contains(ControlAccount.Value) ? ControlAccount : null;

        public override string ToString() => Name;
    }

    public sealed class IntangibleAsset : Object
    {
        public string Name;
        public Guid? ControlAccount;

        /// <summary>The control account of this asset among the business's intangible asset control accounts, or null for the default.</summary>
        public Guid? GetControlAccount(ISet<Guid> controlAccounts) =>
            ControlAccount != null && controlAccounts.Contains(ControlAccount.Value) ? ControlAccount : null;

        public override string ToString() => Name;
    }

    public sealed class InventoryLocation : Object
    {
        public string Name;
    }

    /// <summary>A stored tracking exception report: the profit and loss postings of a period with no tracking code.</summary>
    public sealed class TrackingExceptionReport : Object
    {
        public DateTime? From;
        public DateTime? To;
        public string Description;
    }

    /// <summary>A stored statement of changes in capital accounts: each member's capital account movements over a period.</summary>
    public sealed class StatementOfChangesInCapitalAccounts : Object
    {
        public DateTime From;
        public DateTime? To;
        public string Title;
        public string Description;
        public string Footer;
    }

    /// <summary>A stored payslip deductions summary: each employee's deductions by item over a period.</summary>
    public sealed class PayslipDeductionsSummary : Object
    {
        public DateTime From;
        public DateTime? To;
        public string Description;
    }

    /// <summary>A stored payslip contributions summary: each employee's employer contributions by item over a period.</summary>
    public sealed class PayslipContributionsSummary : Object
    {
        public DateTime From;
        public DateTime? To;
        public string Description;
    }

    /// <summary>A stored inventory quantity movement report: each item's quantities moved over a period.</summary>
    public sealed class InventoryQuantityMovement : Object
    {
        public DateTime From;
        public DateTime To;
        public string Description;
    }

    /// <summary>A stored inventory price list report: the inventory items and their prices, only those whose custom field holds the filter when filtering by one.</summary>
    public sealed class InventoryPriceList : Object
    {
        public string Name;
        public bool FilterByCustomField;
        public Guid? CustomField;
        public string Filter;
    }

    /// <summary>A stored custom report (only its batch operations page is in the tree).</summary>
    public sealed class CustomReport : Object
    {
    }

    /// <summary>A stored cash summary report: cash in and out by account over one or more periods.</summary>
    public sealed class CashSummary : Object
    {
        public sealed class Period
        {
            public DateTime From;
            public DateTime To;
        }

        public string Title;
        public string Description;
        public Period[] Periods;
        public string Footer;
        public bool AccountCodes;
    }
}

namespace Manager.Model
{
    /// <summary>Money moved from one bank or cash account of the business to another.</summary>
    public sealed partial class InterAccountTransfer : Object
    {
        public DateTime Date;
        public string Reference;
        public string Description;
        [Required, References(typeof(BankOrCashAccount))]
        public Guid? PaidFrom;
        [Required, References(typeof(BankOrCashAccount))]
        public Guid? ReceivedIn;
        public decimal Amount;
        public BankClearStatus PaidFromClearStatus;
        public DateTime? PaidFromClearDate;
        public BankClearStatus ReceivedInClearStatus;
        public DateTime? ReceivedInClearDate;
        public override string ToString() => string.Join(" ", new[] { Date.ToString("yyyy-MM-dd"), Reference, Description, Amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }
}
