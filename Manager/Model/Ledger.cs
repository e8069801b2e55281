using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Extensions;
using Manager.Model.Enums;
using TransactionType = Manager.Extensions.TransactionType;

namespace Manager.Model
{
    // What each object of a business posts to the general ledger (ManagerServer.Extensions.Transactions, which splits
    // the tax off, allocates credits, converts currencies and costs inventory): debits positive, credits negative.

    static class Postings
    {
        internal static Transaction Post(Object o, TransactionType type, DateTime date, Guid account, decimal amount, string description, string reference, Guid? currency) =>
            new Transaction { Key = o.Key, Type = type, Date = date, Account = account, TransactionAmount = amount, Description = description, Reference = reference, TransactionCurrency = currency };

        internal static decimal Signed(decimal amount, OpeningBalanceType type) => type == OpeningBalanceType.Debit ? amount : -amount;

        /// <summary>A starting balance as at the start date, the other side to the account given (suspense; equity for the
        /// bank and cash accounts').</summary>
        internal static Transaction[] Opening(GeneralLedgerContext c, Object o, decimal amount, Transaction posting, Guid against, TransactionType type = TransactionType.StartingBalance)
        {
            if (amount == 0 && (posting.Qty ?? 0) == 0)
                return new Transaction[0];
            (posting.Key, posting.Type, posting.Date, posting.TransactionAmount, posting.IsOpeningBalance) = (o.Key, type, c.OpeningDate, amount, true);
            posting.TransactionCurrency ??= c.BaseCurrency;
            return new[] { posting, new Transaction { Key = o.Key, Type = type, Date = c.OpeningDate, Account = against, TransactionAmount = -amount, TransactionCurrency = posting.TransactionCurrency, IsOpeningBalance = true } };
        }

        /// <summary>A posting to what a customer owes: on the invoice named, else the customer's credits.</summary>
        internal static Transaction Receivable(GeneralLedgerContext c, Transaction t, Guid? customer, Guid? invoice)
        {
            if (invoice != null && c.SalesInvoices.ContainsKey(invoice.Value))
                (t.Account, t.SalesInvoice) = (ChartOfAccounts.AccountsReceivable, invoice);
            else if (customer != null)
                (t.Account, t.Customer) = (ChartOfAccounts.CustomerCredits, customer);
            return t;
        }

        /// <summary>A posting to what is owed to a supplier: on the invoice named, else the supplier's credits.</summary>
        internal static Transaction Payable(GeneralLedgerContext c, Transaction t, Guid? supplier, Guid? invoice)
        {
            if (invoice != null && c.PurchaseInvoices.ContainsKey(invoice.Value))
                (t.Account, t.PurchaseInvoice) = (ChartOfAccounts.AccountsPayable, invoice);
            else if (supplier != null)
                (t.Account, t.Supplier) = (ChartOfAccounts.SupplierCredits, supplier);
            return t;
        }

        /// <summary>A line's posting (amount with its tax): an inventory item's to its sales (sale) or stock with the
        /// quantity moved (qtySign: out negative), a customer's or supplier's (the line's account is one) to the invoice it
        /// settles or their credits, an employee's to the employee clearing account, an expense claim payer's to expense
        /// claims naming the payer, a member's to the member's capital sub-account, a fixed (intangible) asset's to its cost naming it, else to the line's account (suspense when none).
        /// A line to disbursements recoverable carries the disbursement.</summary>
        internal static Transaction Line(GeneralLedgerContext c, Object o, TransactionType type, DateTime date, TransactionLine line, decimal amount, string description, string reference, Guid? currency, bool sale, int qtySign)
        {
            var t = Post(o, type, date, line.Account ?? ChartOfAccounts.Suspense, amount, line.Description ?? description, reference, currency);
            (t.Tax, t.TrackingCode, t.TransactionLine) = (line.TaxCode, line.TrackingCode, line);
            if (line.Item != null && c.InventoryItems.TryGetValue(line.Item.Value, out var item))
                (t.Account, t.InventoryItem, t.Qty, t.IsSale) = (sale ? item.GetIncomeAccount() : item.GetAssetAccount(), item.Key, qtySign * Math.Abs(line.Qty ?? 1), sale);
            else if (line.Account != null && c.Get<Investment>(line.Account) != null)
                (t.Account, t.Investment, t.Qty) = (ChartOfAccounts.Investments, line.Account, qtySign * Math.Abs(line.Qty ?? 0));
            else if (line.Account != null && c.Customers.ContainsKey(line.Account.Value))
                Receivable(c, t, line.Account, line.Invoice);
            else if (line.Account != null && c.Suppliers.ContainsKey(line.Account.Value))
                Payable(c, t, line.Account, line.Invoice);
            else if (line.Account != null && c.Employees.ContainsKey(line.Account.Value))
                (t.Account, t.Employee) = (ChartOfAccounts.EmployeeClearingAccount, line.Account);
            else if (line.Account != null && c.ExpenseClaimsPayers.ContainsKey(line.Account.Value))
                (t.Account, t.ExpenseClaimPayer) = (ChartOfAccounts.ExpenseClaims, line.Account);
            else if (line.Account != null && c.CapitalAccounts.ContainsKey(line.Account.Value))
                (t.Account, t.Member, t.MemberAccount) = (ChartOfAccounts.CapitalAccounts, line.Account, line.MemberAccount ?? line.Account);
            else if (line.Account != null && c.FixedAssets.ContainsKey(line.Account.Value))
                (t.Account, t.FixedAsset) = (ChartOfAccounts.FixedAssets, line.Account);
            else if (line.Account != null && c.Get<IntangibleAsset>(line.Account) != null)
                (t.Account, t.IntangibleAsset) = (ChartOfAccounts.IntangibleAssets, line.Account);
            else
                t.Item = line.Item;
            if (t.Account == ChartOfAccounts.DisbursementsRecoverable)
                (t.Customer, t.Disbursement, t.DisbursementStatus, t.DisbursementSalesInvoice, t.DisbursementWriteOffDate) = (line.Customer, line.Disbursement, line.DisbursementStatus, line.DisbursementSalesInvoice, line.DisbursementWriteOffDate);
            return t;
        }

        /// <summary>Quantity times unit amount (the amount alone when no quantity), less the discount.</summary>
        internal static decimal Total(TransactionLine line) => Query.GeneralLedger.GeneralLedger.LineTotal(line);

        internal static TransactionLine[] Lines(TransactionLine[] lines) => (lines ?? new TransactionLine[0]).Where(x => x != null).ToArray();

        /// <summary>The lines' postings and the one balancing them.</summary>
        internal static Transaction[] Balanced(Transaction[] lines, Transaction balancing)
        {
            balancing.TransactionAmount = -lines.Sum(x => x.TransactionAmount);
            return lines.Append(balancing).ToArray();
        }

        internal static Transaction Cash(GeneralLedgerContext c, Transaction t, Guid? account) =>
            account != null && c.CashAccounts.ContainsKey(account.Value)
                ? Flag(With(t, ChartOfAccounts.CashOnHand, x => x.CashAccount = account))
                : Flag(With(t, ChartOfAccounts.CashAtBank, x => x.BankAccount = account));

        static Transaction With(Transaction t, Guid account, Action<Transaction> set)
        {
            t.Account = account;
            set(t);
            return t;
        }

        internal static Transaction Flag(Transaction t)
        {
            t.IsCashTransaction = true;
            return t;
        }
    }

    partial class BankAccount : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, StartingBalance, new Transaction { Account = ChartOfAccounts.CashAtBank, BankAccount = Key, TransactionCurrency = c.GetTransactionCurrency(Key) }, ChartOfAccounts.StartingBalanceEquity);
    }

    partial class CashAccount : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, StartingBalance, new Transaction { Account = ChartOfAccounts.CashOnHand, CashAccount = Key, TransactionCurrency = c.GetTransactionCurrency(Key) }, ChartOfAccounts.StartingBalanceEquity);
    }

    partial class Customer : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, -StartingBalance, new Transaction { Account = ChartOfAccounts.CustomerCredits, Customer = Key }, ChartOfAccounts.Suspense);
    }

    partial class Supplier : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, StartingBalance, new Transaction { Account = ChartOfAccounts.SupplierCredits, Supplier = Key }, ChartOfAccounts.Suspense);
    }

    partial class InventoryItem : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, OpeningBalanceQty * OpeningBalanceUnitPrice, new Transaction { Account = ChartOfAccounts.InventoryOnHand, InventoryItem = Key, Qty = OpeningBalanceQty }, ChartOfAccounts.Suspense);
    }

    partial class BalanceSheetAccount : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, Postings.Signed(OpeningBalance, OpeningBalanceType), new Transaction { Account = Key }, ChartOfAccounts.Suspense);
    }

    partial class BalanceSheetControlAccount : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) => !HasStartingBalance ? new Transaction[0]
            : Postings.Opening(c, this, StartingBalanceType == StartingBalanceType.Debit ? StartingBalance : -StartingBalance, new Transaction { Account = Key }, ChartOfAccounts.Suspense);
    }

    partial class ControlAccount : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, Postings.Signed(OpeningBalance, OpeningBalanceType), new Transaction { Account = Key }, ChartOfAccounts.Suspense);
    }

    partial class CapitalAccount : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, Postings.Signed(OpeningBalance, OpeningBalanceType), new Transaction { Account = ChartOfAccounts.CapitalAccounts, Member = Key, MemberAccount = Key }, ChartOfAccounts.Suspense, TransactionType.CapitalAccount);
    }

    partial class FixedAsset : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) =>
            Postings.Opening(c, this, OpeningBalanceForCost, new Transaction { Account = ChartOfAccounts.FixedAssets, FixedAsset = Key }, ChartOfAccounts.Suspense)
                .Concat(Postings.Opening(c, this, -OpeningBalanceForAccumulatedDepreciation, new Transaction { Account = ChartOfAccounts.AccumulatedDepreciation, FixedAsset = Key }, ChartOfAccounts.Suspense)).ToArray();
    }

    partial class SalesInvoice : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.SalesInvoice, IssueDate, x, -c.GetGrossAmount(x, Postings.Total(x), AmountsIncludeTax), Description, Reference, c.BaseCurrency, true, -1)).ToArray();
            foreach (var t in lines.Where(x => x.Account == ChartOfAccounts.WorkInProgress))
                t.Customer = To;
            var receivable = Postings.Post(this, TransactionType.SalesInvoice, IssueDate, ChartOfAccounts.AccountsReceivable, 0, Description, Reference, c.BaseCurrency);
            (receivable.SalesInvoice, receivable.Customer) = (Key, To);
            return Postings.Balanced(lines, receivable);
        }
    }

    partial class LatePaymentFee : ITransaction
    {
        /// <summary>What is due on the invoice (the customer's credits without one) against late payment fees, under the
        /// invoice's reference.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var reference = SalesInvoice != null && c.SalesInvoices.TryGetValue(SalesInvoice.Value, out var invoice) ? invoice.Reference : null;
            var due = Postings.Post(this, TransactionType.LateFee, Date, ChartOfAccounts.Suspense, Amount, null, reference, c.BaseCurrency);
            due.Customer = Customer;
            return new[] { Postings.Receivable(c, due, Customer, SalesInvoice), Postings.Post(this, TransactionType.LateFee, Date, ChartOfAccounts.LatePaymentFees, -Amount, null, reference, c.BaseCurrency) };
        }
    }

    partial class CreditNote : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.CreditNote, IssueDate, x, c.GetGrossAmount(x, Postings.Total(x), AmountsIncludeTax), Description, Reference, c.BaseCurrency, true, 1)).ToArray();
            return Postings.Balanced(lines, Postings.Receivable(c, Postings.Post(this, TransactionType.CreditNote, IssueDate, ChartOfAccounts.Suspense, 0, Description, Reference, c.BaseCurrency), To, SalesInvoice));
        }
    }

    partial class PurchaseInvoice : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.PurchaseInvoice, IssueDate, x, c.GetGrossAmount(x, Postings.Total(x), AmountsIncludeTax), Description, Reference, c.BaseCurrency, false, 1)).ToArray();
            var payable = Postings.Post(this, TransactionType.PurchaseInvoice, IssueDate, ChartOfAccounts.AccountsPayable, 0, Description, Reference, c.BaseCurrency);
            (payable.PurchaseInvoice, payable.Supplier) = (Key, From);
            return Postings.Balanced(lines, payable)
                .Concat(Postings.Opening(c, this, -ConversionBalance, new Transaction { Account = ChartOfAccounts.AccountsPayable, PurchaseInvoice = Key, Supplier = From }, ChartOfAccounts.Suspense)).ToArray();
        }
    }

    partial class DebitNote : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.DebitNote, IssueDate, x, -c.GetGrossAmount(x, Postings.Total(x), AmountsIncludeTax), Description, Reference, c.BaseCurrency, false, -1)).ToArray();
            return Postings.Balanced(lines, Postings.Payable(c, Postings.Post(this, TransactionType.DebitNote, IssueDate, ChartOfAccounts.Suspense, 0, Description, Reference, c.BaseCurrency), Supplier, PurchaseInvoice));
        }
    }

    partial class BankReceipt : ITransaction
    {
        /// <summary>Money into the bank account: a line with no account (suspense) settles the invoice named, else the
        /// customer's account.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var currency = c.GetTransactionCurrency(BankAccount);
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.BankReceipt, Date, x, -c.GetGrossAmount(x, x.Amount, false), Description, Reference, currency, true, -1))
                .Select(x => Postings.Flag(x.Account == ChartOfAccounts.Suspense ? Postings.Receivable(c, x, Customer, SalesInvoice) : x)).ToArray();
            return Postings.Balanced(lines, Postings.Cash(c, Postings.Post(this, TransactionType.BankReceipt, Date, ChartOfAccounts.CashAtBank, 0, Description, Reference, currency), BankAccount));
        }
    }

    partial class BankPayment : ITransaction
    {
        /// <summary>Money out of the bank account: a line with no account (suspense) settles the invoice named, else the
        /// supplier's account.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var currency = c.GetTransactionCurrency(BankAccount);
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.BankPayment, Date, x, c.GetGrossAmount(x, x.Amount, false), Description, Reference, currency, false, 1))
                .Select(x => Postings.Flag(x.Account == ChartOfAccounts.Suspense ? Postings.Payable(c, x, Supplier, PurchaseInvoice) : x)).ToArray();
            return Postings.Balanced(lines, Postings.Cash(c, Postings.Post(this, TransactionType.BankPayment, Date, ChartOfAccounts.CashAtBank, 0, Description, Reference, currency), BankAccount));
        }
    }

    partial class CashTransaction : ITransaction
    {
        /// <summary>Money into (a receipt) or out of (a payment) the cash account, suspense when none.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var (type, sign, currency) = (this is CashReceipt ? TransactionType.CashReceipt : TransactionType.CashPayment, this is CashReceipt ? -1 : 1, c.GetTransactionCurrency(CashAccount));
            var lines = Postings.Lines(Lines).Select(x => Postings.Flag(Postings.Line(c, this, type, Date, x, sign * c.GetGrossAmount(x, Postings.Total(x), false), Description, Reference, currency, sign < 0, sign))).ToArray();
            var cash = Postings.Flag(Postings.Post(this, type, Date, ChartOfAccounts.CashOnHand, 0, Description, Reference, currency));
            cash.CashAccount = CashAccount;
            // A cash account converted into a bank account (under its key) keeps its transactions, now the bank account's.
            if (CashAccount != null && c.BankAccounts.ContainsKey(CashAccount.Value))
                (cash.Account, cash.CashAccount, cash.BankAccount) = (ChartOfAccounts.CashAtBank, null, CashAccount);
            return Postings.Balanced(lines, cash);
        }
    }

    /// <summary>A line of a newer receipt or payment: to its account, or the credits of the customer or supplier it names,
    /// or a special account of its control account.</summary>
    static class NewerPostings
    {
        internal static Transaction[] Get(GeneralLedgerContext c, Object o, DateTime date, string reference, string description, Guid? account, int sign, IEnumerable<(Guid? Account, Guid? Customer, Guid? Supplier, Guid? Special, string Description, decimal Amount)> lines)
        {
            var cash = account != null && c.CashAccounts.ContainsKey(account.Value);
            var type = sign > 0 ? (cash ? TransactionType.CashReceipt : TransactionType.BankReceipt) : (cash ? TransactionType.CashPayment : TransactionType.BankPayment);
            var currency = c.GetTransactionCurrency(account);
            var postings = lines.Select(x =>
            {
                var t = Postings.Flag(Postings.Post(o, type, date, x.Account ?? ChartOfAccounts.Suspense, -sign * x.Amount, x.Description ?? description, reference, currency));
                t.SpecialAccount = x.Special;
                return x.Customer != null ? Postings.Receivable(c, t, x.Customer, null) : x.Supplier != null ? Postings.Payable(c, t, x.Supplier, null) : t;
            }).ToArray();
            return Postings.Balanced(postings, Postings.Cash(c, Postings.Post(o, type, date, ChartOfAccounts.CashAtBank, 0, description, reference, currency), account));
        }
    }

    partial class Receipt : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) => NewerPostings.Get(c, this, Date, Reference, Description, ReceivedIn, 1,
            (Lines ?? new Line[0]).Where(x => x != null).Select(x => (x.Account, x.AccountsReceivableCustomer, x.AccountsPayableSupplier, x.SpecialAccount, x.Description, x.Amount)));
    }

    partial class Payment : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) => NewerPostings.Get(c, this, Date, Reference, Description, PaidFrom, -1,
            (Lines ?? new Line[0]).Where(x => x != null).Select(x => (x.Account, x.AccountsReceivableCustomer, x.AccountsPayableSupplier, x.SpecialAccount, x.Description, x.Amount)));
    }

    partial class JournalEntry : ITransaction
    {
        /// <summary>Each line debits or credits its account: a customer's or supplier's line what they owe on the invoice
        /// named (else their credits), a special account's or a member's its sub-account.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c) => (Lines ?? new Line[0]).Where(x => x != null).Select(x =>
        {
            var t = Postings.Post(this, TransactionType.JournalEntry, Date, x.Account ?? ChartOfAccounts.Suspense, (x.Debit ?? 0m) - (x.Credit ?? 0m), x.Description ?? Narration, Reference, c.BaseCurrency);
            (t.SpecialAccount, t.Member, t.MemberAccount, t.TrackingCode, t.InventoryItem) = (x.SpecialAccount, x.Member, x.MemberAccount, x.TrackingCode, x.InventoryItem);
            return x.AccountsReceivableCustomer != null ? Postings.Receivable(c, t, x.AccountsReceivableCustomer, x.Invoice)
                : x.AccountsPayableSupplier != null ? Postings.Payable(c, t, x.AccountsPayableSupplier, x.Invoice) : t;
        }).ToArray();
    }

    partial class ExpenseClaim : ITransaction
    {
        /// <summary>The business owes the payer the lines' total; each line is a cost of its account.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var lines = Postings.Lines(Lines).Select(x => Postings.Line(c, this, TransactionType.ExpenseClaim, Date, x, c.GetGrossAmount(x, Postings.Total(x), false), Description, Reference, c.BaseCurrency, false, 1)).ToArray();
            var owed = Postings.Post(this, TransactionType.ExpenseClaim, Date, ChartOfAccounts.ExpenseClaims, 0, Description, Reference, c.BaseCurrency);
            owed.ExpenseClaimPayer = Payer;
            return Postings.Balanced(lines, owed);
        }
    }

    partial class InterAccountTransfer : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var currency = c.GetTransactionCurrency(PaidFrom, ReceivedIn);
            return new[] { (PaidFrom, -Amount), (ReceivedIn, Amount) }.Select(x =>
            {
                var t = Postings.Cash(c, Postings.Post(this, TransactionType.InterAccountTransfer, Date, ChartOfAccounts.CashAtBank, x.Item2, Description, Reference, currency), x.Item1);
                t.IsCashTransaction = false;
                return t;
            }).ToArray();
        }
    }

    partial class FixedAssetDepreciation : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) => (Lines ?? new Line[0]).Where(x => x != null).SelectMany(x => new[]
        {
            Postings.Post(this, TransactionType.FixedAssetDepreciation, Date, ChartOfAccounts.Depreciation, x.Amount, Description, null, c.BaseCurrency),
            Postings.Post(this, TransactionType.FixedAssetDepreciation, Date, ChartOfAccounts.AccumulatedDepreciation, -x.Amount, Description, null, c.BaseCurrency),
        }.Select(t => { t.FixedAsset = x.FixedAsset; return t; })).ToArray();
    }

    partial class IntangibleAssetAmortization : ITransaction
    {
        public Transaction[] GetTransactions(GeneralLedgerContext c) => (Lines ?? new Line[0]).Where(x => x != null).SelectMany(x => new[]
        {
            Postings.Post(this, TransactionType.IntangibleAssetAmortization, Date, ChartOfAccounts.Amortization, x.Amount, Description, null, c.BaseCurrency),
            Postings.Post(this, TransactionType.IntangibleAssetAmortization, Date, ChartOfAccounts.IntangibleAssetsAccumulatedAmortization, -x.Amount, Description, null, c.BaseCurrency),
        }).ToArray();
    }

    partial class WithholdingTaxReceipt : ITransaction
    {
        /// <summary>The tax withheld is kept as withholding tax; it settles the invoice named, else the customer's account.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c) => new[]
        {
            Postings.Post(this, TransactionType.WithholdingTaxReceipt, Date, ChartOfAccounts.WithholdingTax, Amount, Description, Reference, c.BaseCurrency),
            Postings.Receivable(c, Postings.Post(this, TransactionType.WithholdingTaxReceipt, Date, ChartOfAccounts.Suspense, -Amount, Description, Reference, c.BaseCurrency), Customer, SalesInvoice),
        };
    }

    partial class Payslip : ITransaction
    {
        /// <summary>Earnings and the employer's contributions are costs of their items' accounts, deductions and
        /// contributions liabilities of theirs (payroll liabilities when none); what is left is owed to the employee.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            Transaction Post(Guid? account, decimal amount) => Postings.Post(this, TransactionType.Payslip, Date, account ?? ChartOfAccounts.Suspense, amount, null, null, c.BaseCurrency);
            var lines = (Earnings ?? new Earned[0]).Where(x => x != null).Select(x => Post(c.Get<PayslipEarningsItem>(x.Item)?.Account ?? ChartOfAccounts.WagesAndSalaries, x.Amount))
                .Concat((Deductions ?? new Deduction[0]).Where(x => x != null).Select(x => Post(c.Get<PayslipDeductionItem>(x.Item)?.Account ?? ChartOfAccounts.PayrollLiabilities, -x.Amount)))
                .Concat((Contributions ?? new Contribution[0]).Where(x => x != null).SelectMany(x => new[]
                {
                    Post(c.Get<PayslipContributionItem>(x.Item)?.ExpenseAccount ?? ChartOfAccounts.WagesAndSalaries, x.Amount),
                    Post(c.Get<PayslipContributionItem>(x.Item)?.LiabilityAccount ?? ChartOfAccounts.PayrollLiabilities, -x.Amount),
                })).ToArray();
            var owed = Post(ChartOfAccounts.EmployeeClearingAccount, 0);
            owed.Employee = Employee;
            return Postings.Balanced(lines, owed);
        }
    }
}

namespace Manager.Model
{
    partial class InvestmentRevaluation : ITransaction
    {
        /// <summary>Each line's gain moves from the investment (its units stay) to gains on investments.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c) => (Lines ?? new Line[0]).Where(x => x != null && x.Investment != null).SelectMany(x => new[]
        {
            Postings.Post(this, TransactionType.InvestmentRevaluation, Date, ChartOfAccounts.Investments, x.RealizedGain, Description, null, c.BaseCurrency),
            Postings.Post(this, TransactionType.InvestmentRevaluation, Date, ChartOfAccounts.GainsOnInvestments, -x.RealizedGain, Description, null, c.BaseCurrency),
        }.Select(t => { (t.Investment, t.Qty) = (x.Investment, 0); return t; })).ToArray();
    }

    partial class InventoryRevaluation : ITransaction
    {
        /// <summary>Each line's amount changes the value of the item on hand (no quantity), against the cost of inventory.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c) => (Lines ?? new Line[0]).Where(x => x != null && x.InventoryItem != null).SelectMany(x => new[]
        {
            Postings.Post(this, TransactionType.InventoryRevaluation, Date, ChartOfAccounts.InventoryOnHand, x.Amount, Description, null, c.BaseCurrency),
            Postings.Post(this, TransactionType.InventoryRevaluation, Date, ChartOfAccounts.PurchasesInventory, -x.Amount, Description, null, c.BaseCurrency),
        }.Select(t => { (t.InventoryItem, t.Qty) = (x.InventoryItem, 0); return t; })).ToArray();
    }

    partial class CurrencyRevaluation : ITransaction
    {
        /// <summary>Each line's gain (loss) is added to the base amount of its account, under its sub-account (none to the
        /// amount in the account's own currency), against foreign exchange gain (loss). The lines carry the whole gain, so a
        /// realized gain moves within foreign exchange gain (loss), into the part of it in its currency, which marks it booked.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            Transaction Post(Guid account, decimal amount) => Postings.Post(this, TransactionType.CurrencyRevaluation, Date, account, amount, null, null, c.BaseCurrency);
            Transaction Realized(RealizedGain x)
            {
                var t = Post(ChartOfAccounts.CurrencyGainLoss, x.RealizedGainLoss);
                (t.AccountCurrency, t.ForeignExchangeRevaluationCurrency) = (x.Currency, x.Currency);
                return t;
            }
            Transaction Line(Line x)
            {
                var t = Post(x.Account, x.GainLoss);
                (t.Customer, t.Supplier, t.Employee, t.SpecialAccount) = (x.Customer, x.Supplier, x.Employee, x.SpecialAccount);
                if (x.BankOrCashAccount != null && c.CashAccounts.ContainsKey(x.BankOrCashAccount.Value))
                    t.CashAccount = x.BankOrCashAccount;
                else
                    t.BankAccount = x.BankOrCashAccount;
                return t;
            }
            return (Lines ?? new Line[0]).Where(x => x != null).SelectMany(x => new[] { Line(x), Post(ChartOfAccounts.CurrencyGainLoss, -x.GainLoss) })
                .Concat((RealizedGains ?? new RealizedGain[0]).Where(x => x != null).SelectMany(x => new[] { Realized(x), Post(ChartOfAccounts.CurrencyGainLoss, -x.RealizedGainLoss) })).ToArray();
        }
    }

    partial class BillableTimeEntry : ITransaction
    {
        /// <summary>Time billable to a customer is work in progress (unbilled billable time) under the customer until a sales
        /// invoice bills it: the ledger clears it against the invoice's work in progress income it names, writing off (on)
        /// the difference.</summary>
        public Transaction[] GetTransactions(GeneralLedgerContext c)
        {
            var amount = c.Round(GetAmount());
            if (amount == 0 || Customer == null)
                return new Transaction[0];
            var unbilled = Postings.Post(this, TransactionType.WriteOffSalesInvoice, Date, ChartOfAccounts.BillableTimeUnbilled, amount, Description, null, c.BaseCurrency);
            var movement = Postings.Post(this, TransactionType.WriteOffSalesInvoice, Date, ChartOfAccounts.WorkInProgressMovement, -amount, Description, null, c.BaseCurrency);
            (unbilled.Customer, unbilled.SalesInvoice, movement.Customer) = (Customer, SalesInvoice, Customer);
            return new[] { unbilled, movement };
        }
    }
}
