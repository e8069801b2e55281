using System;
using Manager.Model.Attributes;

namespace Manager.Model
{
    /// <summary>A rule for payments from the bank: when the account and every condition match an
    /// imported payment, it is categorized to the account and payee given.</summary>
    public sealed class PaymentRule : Object
    {
        public sealed class Condition
        {
            public string AndDescriptionContains;
        }

        [References(typeof(BankAccount))]
        public Guid? IfBankAccountIs;
        public Condition[] Conditions;
        public string Payee;
        [References(typeof(ProfitAndLossStatementAccount))]
        public Guid? Account;

        public override string ToString() => Payee;
    }

    /// <summary>A rule for receipts into the bank, as PaymentRule for payments.</summary>
    public sealed class ReceiptRule : Object
    {
        public sealed class Condition
        {
            public string AndDescriptionContains;
        }

        [References(typeof(BankAccount))]
        public Guid? IfBankAccountIs;
        public Condition[] Conditions;
        public string Payer;
        [References(typeof(ProfitAndLossStatementAccount))]
        public Guid? Account;

        public override string ToString() => Payer;
    }
}
