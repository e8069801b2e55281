namespace Manager.Model.Enums
{
    public enum BankClearStatus
    {
        Cleared,
        Pending,
        // The name the conversion of a cash account into a bank account gives its transactions' status.
        NotCleared = Pending,
    }

    public enum LatePaymentFees
    {
        DoNotCharge,
        ChargeMonthly,
    }

    /// <summary>What a credit note is for (the pending early payment discounts page makes others).</summary>
    public enum CreditNoteType
    {
        OtherCreditNoteType,
    }

    public enum DiscountType
    {
        Percentage,
        ExactAmount,
    }

    public enum RoundingMethod
    {
        None,
        RoundDown,
        RoundToNearest,
        RoundOff = RoundToNearest,
        // The names the invoice lines as transactions give the same methods.
        Imperial = RoundDown,
        Automatic = RoundToNearest,
    }

    /// <summary>A tax code's rate: one fixed rate, or several components each with its own rate.</summary>
    public enum TaxRateType
    {
        Fixed,
        Multiple,
    }

    public enum ControlAccountType
    {
        Trade,
        NonTrade,
        Payables,
        Inventory,
        CashAtBank,
        CashOnHand,
        FixedAssets,
        IntangibleAssets,
        SpecialAccount,
        User,
        CostOfSales,
        // The names the view model writer gives the same kinds (customers, suppliers, inventory).
        TradeDebtor = Trade,
        TradeCreditor = Payables,
        InventoryOnHand = Inventory,
        FixedAsset = FixedAssets,
    }

    public enum CustomFieldStyle
    {
        Free,
        MultiLine,
        List,
        Value,
        Image,
        // The names the custom field form gives the same styles.
        SingleLineText = Free,
        ParagraphText = MultiLine,
        DropdownList = List,
    }

    public enum CustomFieldSize
    {
        Small,
        Medium,
        Large,
    }

    /// <summary>Who paid a receipt (or was paid by a payment).</summary>
    public enum PayerPayeeType
    {
        Other,
        Customer,
        Supplier,
    }

    /// <summary>Where a period ends: today, or a date chosen.</summary>
    public enum DateType
    {
        Today,
        Custom,
    }

    public enum AccountingBasis
    {
        Accrual,
        Cash,
        /// <summary>Invoices with what has been paid on them (as accrual, for the statements).</summary>
        Paid,
        /// <summary>The quantities of inventory as the accrual basis moves them.</summary>
        Modified,
    }

    public enum ChartOfAccountsCategory
    {
        Assets,
        Liabilities,
        Equity,
        Income,
        Expenses,
        CapitalAccounts,
        Sales,
    }

    /// <summary>The unit of a recurring transaction's interval.</summary>
    public enum Period
    {
        Day,
        Week,
        // The name the recurring sales invoice list reads.
        Weeks = Week,
        Month,
        Year,
    }

    /// <summary>The side an opening balance, entered unsigned, stands on.</summary>
    public enum OpeningBalanceType
    {
        Debit,
        Credit,
    }

    public enum StartingBalanceType
    {
        Debit,
        Credit,
    }

    /// <summary>When a recurring transaction stops: never, or after a date.</summary>
    public enum ExpirationType
    {
        Never,
        Date,
    }

    /// <summary>Where a disbursement recoverable from a customer stands: not yet invoiced, written off, or invoiced.</summary>
    public enum DisbursementStatus
    {
        Uninvoiced,
        WrittenOff,
        Invoiced,
        // The name the general ledger reads a written-off disbursement under (with its write-off date).
        AuthorisedToInvoice = WrittenOff,
    }

    public enum BillableTimeStatus
    {
        Uninvoiced,
        Invoiced,
    }
}

namespace Manager.Model
{
    /// <summary>How the cash flow statement shows the movements of an account.</summary>
    public enum CashFlowStatementAccountCategory
    {
        Operating,
        Investing,
        Financing,
    }
}
