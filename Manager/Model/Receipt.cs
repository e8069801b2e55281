using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model.Enums;

namespace Manager.Model
{
    /// <summary>A receipt in its newer form: paid by a customer (or other payer), each line to an account
    /// or to the receivable of a customer.</summary>
    public sealed partial class Receipt : Object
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
        public Guid? ReceivedIn;
        public PayerPayeeType PaidBy;
        public Guid? Customer;
        public string Payer;
        public string Description;
        public Line[] Lines;
        public string Notes;
        public Dictionary<Guid, string> CustomFields;

        public override string ToString() => string.Join(" ", new[] { Date.ToString("yyyy-MM-dd"), Reference, Payer, Description }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }
}
