using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Manager.Model.Attributes;

namespace Manager.Model
{
    /// <summary>A journal entry: lines debiting and crediting accounts directly. A line to the
    /// receivables or payables account names the customer or supplier; a line to a special accounts
    /// control account names the special account.</summary>
    public sealed partial class JournalEntry : Object
    {
        public sealed class Line
        {
            [References(typeof(Query.GeneralLedger.IGeneralLedgerAccount))]
            public Guid? Account;
            [References(typeof(Customer))]
            public Guid? AccountsReceivableCustomer;
            [References(typeof(Supplier))]
            public Guid? AccountsPayableSupplier;
            [References(typeof(SpecialAccount))]
            public Guid? SpecialAccount;
            [References(typeof(Division))]
            public Guid? Division;
            public string Description;
            public decimal? Debit;
            public decimal? Credit;
            [References(typeof(TrackingCode))]
            public Guid? TrackingCode;
            /// <summary>On a capital accounts line: the member and the member's sub-account (drawings, …).</summary>
            [References(typeof(CapitalAccount))]
            public Guid? Member;
            [References(typeof(CapitalSubaccount))]
            public Guid? MemberAccount;
            /// <summary>On an inventory on hand line: the item (the starting balances repair sets it; the model-built form shows no column).</summary>
            [ScaffoldColumn(false)]
            public Guid? InventoryItem;
            /// <summary>The invoice a receivables or payables line settles, and the one the overpayment repair unlinked (no form
            /// sets them: the model-built form shows no column).</summary>
            [ScaffoldColumn(false)]
            public Guid? Invoice;
            [ScaffoldColumn(false)]
            public Guid? Obsolete_Invoice;
        }

        public DateTime Date;
        public string Reference;
        [Required]
        public string Narration;
        public Line[] Lines;
        public Dictionary<Guid, string> CustomFields;

        public override string ToString() => Narration;
    }

    /// <summary>A payment in its newer form: paid from a bank or cash account to a supplier (or other
    /// payee), each line to an account or to the payable of a supplier.</summary>
    public sealed partial class Payment : Object
    {
        public sealed class Line
        {
            public Guid? Account;
            public Guid? AccountsReceivableCustomer;
            public Guid? AccountsPayableSupplier;
            public Guid? SpecialAccount;
            public Guid? Division;
            public string Description;
            public decimal Amount;
        }

        public DateTime Date;
        public string Reference;
        public Guid? PaidFrom;
        public string Payee;
        public string Description;
        public Line[] Lines;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;
        public override string ToString() => string.Join(" ", new[] { Date.ToString("yyyy-MM-dd"), Reference, Payee, Description }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }

    /// <summary>A file attached to an object, kept encrypted (AES) in the cloud store under Account/File until
    /// fetched into the business's own file (IsLocal).</summary>
    public sealed class Attachment : Object
    {
        public Guid? Object;
        public string Name;
        public Guid Account;
        public Guid File;
        public bool IsLocal;
        public byte[] AesKey;
        public byte[] AesIV;
    }

    /// <summary>A division of the business (the older way of coding lines to a part of it).</summary>
    public sealed class Division : Object
    {
        public string Name;
        public bool Inactive;

        public override string ToString() => Name;
    }

    /// <summary>A sub-account of a special accounts control account.</summary>
    public sealed class SpecialAccount : NamedObject
    {
        public string Name;
        public string Code;
        public Guid? ControlAccount;
        public Guid? Currency;
        public bool Inactive;

        public override string ToString() => Name;

        /// <summary>The control account the special account is kept under: its own where it is one of these, else the
        /// special accounts one.</summary>
        public Guid GetControlAccount(ISet<Guid> controlAccounts) => ControlAccount is Guid c && controlAccounts.Contains(c) ? c : ChartOfAccounts.SpecialAccounts;
    }

    /// <summary>A journal entry issued again every Interval periods from NextIssueDate (none: stopped),
    /// until UntilDate when ExpirationType is Date.</summary>
    public sealed class RecurringJournalEntry : Object
    {
        public DateTime? NextIssueDate;
        public int? Interval;
        public Enums.Period PeriodType;
        public Enums.ExpirationType ExpirationType;
        public DateTime? UntilDate;
        public string Reference;
        [Required]
        public string Narration;
        public JournalEntry.Line[] Lines;
    }
}
