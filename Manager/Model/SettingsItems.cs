using System;
using System.ComponentModel.DataAnnotations;
using Manager.Model.Attributes;

namespace Manager.Model
{
    /// <summary>A code a transaction line can carry to report by project, branch, …</summary>
    public sealed class TrackingCode : Object
    {
        [Required]
        public string Name;

        public override string ToString() => Name;
    }

    /// <summary>Someone who pays business expenses and claims them back.</summary>
    public sealed class ExpenseClaimsPayer : Object
    {
        [Required]
        public string Name;

        public override string ToString() => Name;
    }

    /// <summary>A member's capital account.</summary>
    public sealed partial class CapitalAccount : Object
    {
        public string Name;
        public decimal OpeningBalance;
        public Enums.OpeningBalanceType OpeningBalanceType;

        public override string ToString() => Name;
    }

    /// <summary>The opening balance of a built-in account (retained earnings, …): its key is the account's.</summary>
    public sealed partial class ControlAccount : Object
    {
        public Enums.ChartOfAccountsCategory? Category;
        public decimal OpeningBalance;
        public Enums.OpeningBalanceType OpeningBalanceType;
        /// <summary>The tax code the lines a sales invoice makes of billable time and disbursements take.</summary>
        public Guid? TaxCode;
    }

    /// <summary>A sub-account every member's capital account has (drawings, …).</summary>
    public sealed class CapitalSubaccount : Object
    {
        public string Name;

        public override string ToString() => Name;
    }

    /// <summary>Whether new purchase orders' amounts include tax.</summary>
    public sealed class PurchaseOrderAmountsTaxInclusiveDefault : Object
    {
        public bool Value;
    }

    /// <summary>Whether new sales invoices' amounts include tax.</summary>
    public sealed class SalesInvoiceAmountsTaxInclusiveDefault : Object
    {
        public bool Value;
    }

    /// <summary>The balance sheet account cash on hand is kept in.</summary>
    public sealed class BalanceSheetCashOnHandAccount : Object
    {
        public string Name;
        public string Code;

        public override string ToString() => Name;
    }

    /// <summary>An employee's payslip: its earnings, deduction and employer contribution lines, each naming its payslip item.</summary>
    public sealed partial class Payslip : Object
    {
        public DateTime Date;
        [References(typeof(Employee))]
        public Guid? Employee;
        public Earned[] Earnings;
        public Deduction[] Deductions;
        public Contribution[] Contributions;

        public sealed class Earned
        {
            [References(typeof(PayslipEarningsItem))]
            public Guid? Item;
            public decimal Amount;
        }

        public sealed class Deduction
        {
            [References(typeof(PayslipDeductionItem))]
            public Guid? Item;
            public decimal Amount;
        }

        public sealed class Contribution
        {
            [References(typeof(PayslipContributionItem))]
            public Guid? Item;
            public decimal Amount;
        }
    }

    /// <summary>An extension of the business (its list greys an inactive one).</summary>
    public sealed class Extension : Object
    {
        public string Name;
        public bool Inactive;

        public override string ToString() => Name;
    }

    /// <summary>Someone the business pays by payslip.</summary>
    public sealed class Employee : NamedObject
    {
        public string Name;
        public Guid? Currency;
        public bool Inactive;

        public override string ToString() => Name;
    }

    /// <summary>An earnings line of a payslip and the expense account it is posted to.</summary>
    public sealed class PayslipEarningsItem : Object
    {
        public string Name;
        public Guid? Account;

        public override string ToString() => Name;
    }

    /// <summary>A deduction line of a payslip and the liability account it is posted to.</summary>
    public sealed class PayslipDeductionItem : Object
    {
        public string Name;
        public Guid? Account;

        public override string ToString() => Name;
    }

    /// <summary>An employer's contribution on a payslip: its expense and the liability it makes.</summary>
    public sealed class PayslipContributionItem : Object
    {
        public string Name;
        public Guid? ExpenseAccount;
        public Guid? LiabilityAccount;

        public override string ToString() => Name;
    }
}
