using System;
using Manager.Model.Enums;

namespace Manager.Extensions
{
    /// <summary>What a posting of the general ledger (ManagerServer.Extensions.Transactions) comes from.</summary>
    public enum TransactionType
    {
        StartingBalance,
        SalesInvoice,
        SalesInvoiceItem,
        PurchaseInvoice,
        PurchaseInvoiceItem,
        CreditNote,
        DebitNote,
        BankReceipt,
        BankPayment,
        CashReceipt,
        CashPayment,
        JournalEntry,
        InterAccountTransfer,
        ExpenseClaim,
        /// <summary>A member's own posting to the capital accounts (its opening balance).</summary>
        CapitalAccount,
        RetainedEarningsEntry,
        FixedAssetDepreciation,
        IntangibleAssetAmortization,
        WithholdingTaxReceipt,
        Payslip,
        ManufacturingOrder,
        InventoryWriteOff,
        FixedAssetDisposal,
        /// <summary>A billable time entry's posting to work in progress, named as the sales invoice billing it writes it off.</summary>
        WriteOffSalesInvoice,
        WorkInProgressAdjustment,
        ChargeableDisbursementsAdjustment,
        AutoCustomerCreditAdvance,
        AutoSupplierCreditAdvance,
        AutoSalesInvoiceOverpaymentToCustomerCredit,
        AutoPurchaseInvoiceOverpaymentToSupplierCredit,
        AutoCustomerCreditAllocation,
        AutoSupplierCreditAllocation,
        AutoCurrencyAdjustment,
        InvestmentRevaluation,
        InventoryRevaluation,
        CurrencyRevaluation,
        /// <summary>A late payment fee charged on a sales invoice.</summary>
        LateFee,
    }

    /// <summary>A stored object that posts to the general ledger: its postings, each a debit (positive) or credit
    /// (negative) in TransactionAmount, before tax is split off and amounts are converted.</summary>
    public interface ITransaction
    {
        Transaction[] GetTransactions(GeneralLedgerContext context);
    }

    /// <summary>One posting of the general ledger. Account is a ledger account (ChartOfAccounts or the business's own);
    /// a control account's posting names its sub-ledger: the bank or cash account, the invoice (receivables, payables),
    /// the customer or supplier (their credits), the item, asset, payer, employee, member.</summary>
    public sealed class Transaction : Query.Posting
    {
        /// <summary>The object the posting comes from (none for some automatic entries).</summary>
        public Guid? Key;
        public TransactionType Type;
        public Guid Account;
        public string Reference;
        public string Contact;

        /// <summary>The amount in the transaction's currency (TransactionCurrency; none: the base currency).</summary>
        public decimal TransactionAmount;
        public Guid? TransactionCurrency;
        /// <summary>The amount in the currency of the account's sub-ledger (a foreign currency bank account's own).</summary>
        public decimal AccountAmount;
        public Guid? AccountCurrency;
        /// <summary>The foreign currency whose realized gain (loss) the posting books (a currency revaluation's).</summary>
        public Guid? ForeignExchangeRevaluationCurrency;
        /// <summary>The base amount was set to the account amount (the account is kept in the base currency).</summary>
        public bool CurrencyConversion;

        /// <summary>The line's tax code; on a tax posting the component it is of.</summary>
        public Guid? Tax;
        public string TaxComponent;
        public bool IsTaxTransaction;
        /// <summary>The tax split off the line, a component each.</summary>
        public decimal[] TransactionTaxAmounts;
        /// <summary>That tax in the base currency (GeneralLedgerContext.PopulateBaseAmount).</summary>
        public decimal BaseTaxAmount;

        public bool IsCashTransaction;
        public bool IsOpeningBalance;
        public bool IsAutomaticEntry;

        public Guid? BankAccount;
        public Guid? CashAccount;
        public Guid? ExpenseClaimPayer;
        public Guid? SalesInvoice;
        public Guid? PurchaseInvoice;
        public Guid? Customer;
        public Guid? Supplier;
        public Guid? InventoryItem;
        /// <summary>The non-inventory item of the line.</summary>
        public Guid? Item;
        public decimal? Qty;
        /// <summary>A line selling the inventory item (its sale, which the ledger costs), not buying it.</summary>
        public bool IsSale;
        /// <summary>The investment of a line bought or sold (its units in Qty).</summary>
        public Guid? Investment;
        /// <summary>The line of the transaction the posting is made for.</summary>
        public Model.TransactionLine TransactionLine;
        public Guid? FixedAsset;
        public Guid? IntangibleAsset;
        public Guid? Employee;
        public Guid? SpecialAccount;
        public Guid? Member;
        public Guid? MemberAccount;
        /// <summary>On a capital accounts posting: the name of the member's sub-account.</summary>
        public string EquityDescription;
        public Guid? TrackingCode;

        /// <summary>On a disbursement's posting to disbursements recoverable: its key, where it stands, and the invoice
        /// it was recharged on or the date it was written off.</summary>
        public Guid? Disbursement;
        public DisbursementStatus DisbursementStatus;
        public Guid? DisbursementSalesInvoice;
        public DateTime? DisbursementWriteOffDate;
    }
}
