using System;
using System.ComponentModel.DataAnnotations;
using Manager.Model.Attributes;
using ProtoBuf;

namespace Manager.Model
{
    // The stored reports of the newer report pages (Report2<T>) and the transactions their buttons make. The transactions
    // travel to their forms as protobuf (a report's button, a batch operation), so they carry its contract.

    /// <summary>A stored cash account summary: one cash account's receipts and payments by account over periods.</summary>
    public sealed class CashAccountSummary : Object
    {
        public sealed class Period
        {
            public DateTime FromDate;
            public DateTime ToDate;
        }

        [References(typeof(CashAccount))]
        public Guid? CashAccount;
        public Period[] Periods;
        public bool AccountCodes;
        public bool ExcludeZeroBalances;
    }

    /// <summary>A stored trial balance: the accounts' balances over periods.</summary>
    public sealed class TrialBalance : Object
    {
        public sealed class Period
        {
            public DateTime From;
            public DateTime To;
        }

        public string Description;
        public Period[] Periods;
    }

    /// <summary>An investment held (shares, units of a fund): bought and sold on the lines of payments and receipts naming
    /// it, with the units in their quantity.</summary>
    public sealed class Investment : Object
    {
        [Required]
        public string Name;
        public string Code;

        public string GetCodeAndName() => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;

        public override string ToString() => GetCodeAndName();
    }

    /// <summary>Gains made on investments sold, booked from the investments account to gains on investments.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public sealed partial class InvestmentRevaluation : Object
    {
        [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
        public sealed class Line
        {
            [References(typeof(Investment))]
            public Guid? Investment;
            public decimal RealizedGain;
        }

        public DateTime Date;
        public string Description;
        public Line[] Lines;
    }

    /// <summary>A stored investment revaluation worksheet: the gains made on investments sold as at a date, against those
    /// booked.</summary>
    public sealed class InvestmentRevaluationWorksheet : Object
    {
        public DateTime Date;
    }

    /// <summary>A stored investment summary: the units and cost of each investment held as at a date, at market prices.</summary>
    public sealed class InvestmentSummary : Object
    {
        public sealed class Line
        {
            [References(typeof(Investment))]
            public Guid? Investment;
            public decimal MarketPrice;
        }

        public DateTime Date;
        public string Description;
        public Line[] MarketPrices;
        public string Footer;
    }

    /// <summary>Changes in the value of inventory items on hand (no quantity moves), against the cost of inventory.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public sealed partial class InventoryRevaluation : Object
    {
        [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
        public sealed class Line
        {
            [References(typeof(InventoryItem))]
            public Guid? InventoryItem;
            public decimal Amount;
        }

        public DateTime Date;
        public string Description;
        public Line[] Lines;
    }

    /// <summary>A stored inventory revaluation worksheet: each item's value on hand as at a date against its latest costs.</summary>
    public sealed class InventoryRevaluationWorksheet : Object
    {
        public DateTime Date;
    }

    /// <summary>A stored inventory value movement report: each item's value moved over a period.</summary>
    public sealed class InventoryValueMovement : Object
    {
        public DateTime From;
        public DateTime To;
        public string Description;
    }

    /// <summary>A stored billable time report: each customer's unbilled time over a period.</summary>
    public sealed class WorkInProgressReport : Object
    {
        public DateTime From;
        public DateTime To;
        public string Description;
    }

    /// <summary>A stored foreign currency revaluation worksheet: the gains and losses on the balances kept in foreign currencies
    /// as at a date, at the rates in force then.</summary>
    public sealed class ForeignCurrencyRevaluationWorksheet : Object
    {
        public DateTime Date;
    }

    /// <summary>Gains (losses) on balances kept in foreign currencies, booked against foreign exchange gain (loss): each line's
    /// to its account (the bank or cash account, customer, supplier, employee, special account under it), each realized
    /// gain's to its currency.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public sealed partial class CurrencyRevaluation : Object
    {
        [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
        public sealed class Line
        {
            [References(typeof(Query.GeneralLedger.IGeneralLedgerAccount))]
            public Guid Account;
            [References(typeof(BankOrCashAccount))]
            public Guid? BankOrCashAccount;
            [References(typeof(Customer))]
            public Guid? Customer;
            [References(typeof(Supplier))]
            public Guid? Supplier;
            [References(typeof(Employee))]
            public Guid? Employee;
            [References(typeof(SpecialAccount))]
            public Guid? SpecialAccount;
            public decimal GainLoss;
        }

        [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
        public sealed class RealizedGain
        {
            [References(typeof(ForeignCurrency))]
            public Guid Currency;
            public decimal RealizedGainLoss;
        }

        public DateTime Date;
        public Line[] Lines;
        public RealizedGain[] RealizedGains;
    }

    /// <summary>Goods received from a supplier, on a purchase order: what is received leaves the quantity still to receive.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public sealed class GoodsReceipt : Object
    {
        [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
        public sealed class Line
        {
            [References(typeof(InventoryItem))]
            public Guid? Item;
            public string Description;
            public decimal? Qty;
        }

        public DateTime Date;
        public string Reference;
        [References(typeof(Supplier))]
        public Guid? Supplier;
        [References(typeof(PurchaseOrder))]
        public Guid? PurchaseOrder;
        public string Description;
        public Line[] Lines;

        public override string ToString() => "#" + Reference;
    }
}
