using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Manager.Model.Attributes;

namespace Manager.Model
{
    // The documents and settings the general ledger (ManagerServer.Extensions.Transactions) reads besides the
    // business's invoices, receipts and payments, and the objects the forms its GetForm names edit.

    /// <summary>Whether customers' and suppliers' credits go to their oldest open invoices by themselves (key
    /// Serialization.AutomaticCreditAllocations; none: they do).</summary>
    public sealed class AutomaticCreditAllocations : Object
    {
        public bool? Enabled;
    }

    /// <summary>Inventory items written off at their average cost, to an account (none: suspense).</summary>
    public sealed class InventoryWriteOff : Object
    {
        public sealed class Item
        {
            [References(typeof(InventoryItem))]
            public Guid? InventoryItem;
            public decimal? Qty;
        }

        public DateTime Date;
        public string Reference;
        public string Description;
        public Guid? Account;
        public Item[] Items;
    }

    /// <summary>What a customer is credited for, against one of its invoices or its account.</summary>
    public sealed partial class CreditNote : Object
    {
        public DateTime IssueDate;
        public string Reference;
        [Required, References(typeof(Customer))]
        public Guid? To;
        [References(typeof(SalesInvoice))]
        public Guid? SalesInvoice;
        public string Description;
        public TransactionLine[] Lines;
        public Dictionary<Guid, string> CustomFields;
        public bool AmountsIncludeTax;
        /// <summary>What the credit note is for (set by the pending early payment discounts page).</summary>
        [ScaffoldColumn(false)]
        public Enums.CreditNoteType Type;

        public override string ToString() => "#" + Reference;
    }

    /// <summary>What a supplier owes back, against one of its invoices or its account.</summary>
    public sealed partial class DebitNote : Object
    {
        public DateTime IssueDate;
        public string Reference;
        [Required, References(typeof(Supplier))]
        public Guid? Supplier;
        [References(typeof(PurchaseInvoice))]
        public Guid? PurchaseInvoice;
        public string Description;
        public TransactionLine[] Lines;
        public bool AmountsIncludeTax;

        public override string ToString() => "#" + Reference;
    }

    /// <summary>Depreciation of fixed assets at a date: each line's amount to depreciation and the asset's
    /// accumulated depreciation.</summary>
    public sealed partial class FixedAssetDepreciation : Object
    {
        public sealed class Line
        {
            [References(typeof(FixedAsset))]
            public Guid? FixedAsset;
            public decimal Amount;
        }

        public DateTime Date;
        public string Description;
        public Line[] Lines;
    }

    /// <summary>Amortization of intangible assets at a date: each line's amount to amortization and the asset's
    /// accumulated amortization.</summary>
    public sealed partial class IntangibleAssetAmortization : Object
    {
        public sealed class Line
        {
            [References(typeof(IntangibleAsset))]
            public Guid? IntangibleAsset;
            public decimal Amount;
        }

        public DateTime Date;
        public string Description;
        public Line[] Lines;
    }

    /// <summary>Tax a customer withheld from a payment, with its certificate: it settles the invoice (or the customer's
    /// account) and is kept as withholding tax receivable.</summary>
    public sealed partial class WithholdingTaxReceipt : Object
    {
        public DateTime Date;
        public string Reference;
        [Required, References(typeof(Customer))]
        public Guid? Customer;
        [References(typeof(SalesInvoice))]
        public Guid? SalesInvoice;
        public string Description;
        public decimal Amount;
    }

    /// <summary>A payslip issued to an employee every PeriodNumber periods from NextPayslip on.</summary>
    public sealed class RecurringPayslip : Object
    {
        public DateTime? NextPayslip;
        public int? PeriodNumber;
        public Enums.Period PeriodType;
        [References(typeof(Employee))]
        public Guid? Employee;
        public Payslip.Earned[] Earnings;
        public Payslip.Deduction[] Deductions;
        public Payslip.Contribution[] Contributions;
    }

    /// <summary>A fee charged to a customer for paying a sales invoice late: it adds to what is due on the invoice.</summary>
    public sealed partial class LatePaymentFee : Object
    {
        public DateTime Date;
        [References(typeof(Customer))]
        public Guid? Customer;
        [References(typeof(SalesInvoice))]
        public Guid? SalesInvoice;
        public decimal Amount;
    }

    /// <summary>Inventory items moved from one location to another.</summary>
    public sealed class InventoryTransfer : Object
    {
        public DateTime Date;
        public string Description;
        public Guid? FromLocation;
        public Guid? ToLocation;
        public InventoryWriteOff.Item[] Items;
    }

    /// <summary>An older bank rule: an imported bank transaction of the account (any when none) whose description holds
    /// Description is categorized to the account (the customer, supplier, employee or member it names on a control
    /// account) and tax code.</summary>
    public sealed class BankRule : Object
    {
        [References(typeof(BankAccount))]
        public Guid? BankAccount;
        public string Description;
        [References(typeof(Query.GeneralLedger.IGeneralLedgerAccount))]
        public Guid? GeneralLedgerAccount;
        [References(typeof(Customer))]
        public Guid? Customer;
        [References(typeof(Supplier))]
        public Guid? Supplier;
        [References(typeof(Employee))]
        public Guid? Employee;
        [References(typeof(CapitalAccount))]
        public Guid? CapitalAccount;
        [References(typeof(CapitalSubaccount))]
        public Guid? CapitalSubAccount;
        [References(typeof(TaxCode))]
        public Guid? TaxCode;

        public override string ToString() => Description;
    }
}

namespace Manager.Model.Obsolete.Obsolete34
{
    /// <summary>Whether the repair that unlinks overpaying transactions from sales invoices has run (SalesInvoices).</summary>
    public sealed class SalesInvoiceOverpaymentFix : Object
    {
        public bool Fixed;
    }

    /// <summary>The same for purchase invoices (PurchaseInvoices).</summary>
    public sealed class PurchaseInvoiceOverpaymentFix : Object
    {
        public bool Fixed;
    }
}

namespace Manager.Model.Obsolete.Obsolete72
{
    /// <summary>The start date as older versions kept it, with whether the starting balances were converted from the
    /// accrual to the cash basis (FixStartingBalances).</summary>
    public sealed class StartDate : Object
    {
        public DateTime? Date;
        public bool StartingBalancesFixed;
    }

    /// <summary>A transaction dated before the start date that older versions set aside, kept whole in the field of its
    /// kind (UndeleteTransactionsBeforeStartDate restores it).</summary>
    public sealed class Obsolete : Object
    {
        public IntangibleAssetAmortization AmortizationEntry;
        public BillableTimeEntry BillableTime;
        public CreditNote CreditNote;
        public DebitNote DebitNote;
        public FixedAssetDepreciation DepreciationEntry;
        public ExpenseClaim ExpenseClaim;
        public InterAccountTransfer InterAccountTransfer;
        public InventoryTransfer InventoryTransfer;
        public InventoryWriteOff InventoryWriteOff;
        public JournalEntry JournalEntry;
        public LatePaymentFee LatePaymentFee;
        public Payment Payment;
        public Payslip Payslip;
        public Receipt Receipt;
        public WithholdingTaxReceipt WithholdingTaxReceipt;
    }
}
