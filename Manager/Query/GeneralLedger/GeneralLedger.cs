using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;

namespace Manager.Query.GeneralLedger
{
    using TransactionType = Manager.Extensions.TransactionType;

    /// <summary>One posting: a debit (positive) or credit (negative) to an account, and to a sub-account
    /// (the bank account, the customer) where the account is a control account.</summary>
    public sealed class GeneralLedgerTransaction
    {
        public Guid Source;
        public TransactionType TransactionType;
        public DateTime Date;
        public Guid Account;
        public Guid? Subaccount;
        public Guid? MemberAccount;
        public string Description;
        public decimal Amount;
        /// <summary>The tracking code of the line the posting comes from (none for the bank or control account side).</summary>
        public Guid? TrackingCode;
        /// <summary>On an inventory posting: the quantity of the item (its sub-account) moved in (out when negative).</summary>
        public decimal? Qty;
        /// <summary>The posting that balances a transaction's lines (an invoice's receivable or payable, a claim's amount owed).</summary>
        public bool IsBalancing;
        /// <summary>The amount in the transaction's currency (none: the base currency); postings are made in it.</summary>
        public decimal TransactionAmount;
        public Guid? TransactionCurrency;
        /// <summary>The amount in the currency of the posting's account (a bank or cash account's own); Amount is in the base currency.</summary>
        public decimal AccountAmount;
        /// <summary>On a disbursement's posting to disbursements recoverable: its key, status and the customer it is recharged to.</summary>
        public Guid? Disbursement;
        public DisbursementStatus DisbursementStatus;
        public Guid? Customer;
        public string Reference;
        public string Contact;
        /// <summary>The tax code of the line (none on the tax split off it).</summary>
        public Guid? Tax;
        /// <summary>The tax split off the line, in the base currency; a tax payable posting is that tax.</summary>
        public decimal BaseTaxAmount;
        public bool IsTaxTransaction;
        /// <summary>The sales or purchase invoice a receivables or payables posting is of or settles.</summary>
        public Guid? Invoice;
        public bool IsCashTransaction;
        public bool IsOpeningBalance;
    }

    /// <summary>An account as the summary lists it, with its balance.</summary>
    public interface IGeneralLedgerAccount
    {
        Guid Key { get; }
        string Name { get; }
        ChartOfAccountsCategory Category { get; }
    }

    public sealed class GeneralLedgerAccount : IGeneralLedgerAccount
    {
        public Guid Key { get; set; }
        public string Name { get; set; }
        public ChartOfAccountsCategory Category { get; set; }
        public bool IsProfitAndLossAccount => Category == ChartOfAccountsCategory.Income || Category == ChartOfAccountsCategory.Expenses;
        public decimal Balance;
        public bool IsCashOnHand => Key == GeneralLedger.CashOnHand;
        /// <summary>The kind of a control account, whose postings name sub-accounts (bank accounts, customers, …); none otherwise.</summary>
        public ControlAccountType? ControlAccountType;
    }

    /// <summary>The ledger of one business: every posting its transactions make, in double entry. An instance lists the
    /// postings of one business as an account's transactions show them (Entry).</summary>
    public sealed class GeneralLedger : IEnumerable<GeneralLedger.Entry>
    {
        /// <summary>A posting with its account, its cash account (on cash on hand), the object it comes from and the
        /// postings that object makes to the other accounts.</summary>
        public sealed class Entry
        {
            public sealed class ContraTransaction
            {
                /// <summary>The account's name.</summary>
                public string Account;
                public bool IsTaxTransaction;
            }

            public DateTime Date;
            public string Description;
            public string Contact;
            public decimal AccountAmount;
            public GeneralLedgerAccount GeneralLedgerAccount;
            public CashAccount CashAccount;
            public Model.Object Transaction;
            public ContraTransaction[] ContraTransactions;
        }

        readonly Entry[] entries;

        public GeneralLedger(Guid? fileId)
        {
            var objects = new ObjectStore();
            var all = objects.Get(fileId ?? Guid.Empty).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First());
            var accounts = GetAccounts(objects, fileId ?? Guid.Empty).ToDictionary(x => x.Key);
            var postings = GetTransactions(objects, fileId ?? Guid.Empty).ToArray();
            var bySource = postings.ToLookup(x => x.Source);
            GeneralLedgerAccount Account(Guid key) => accounts.TryGetValue(key, out var a) ? a : new GeneralLedgerAccount { Key = key };
            entries = postings.Select(x => new Entry
            {
                Date = x.Date,
                Description = x.Description,
                Contact = x.Contact,
                AccountAmount = x.AccountAmount,
                GeneralLedgerAccount = Account(x.Account),
                CashAccount = x.Account == CashOnHand && x.Subaccount != null && all.TryGetValue(x.Subaccount.Value, out var c) ? c as CashAccount : null,
                Transaction = all.TryGetValue(x.Source, out var o) ? o : null,
                ContraTransactions = bySource[x.Source].Where(y => y.Account != x.Account).Select(y => new Entry.ContraTransaction { Account = Account(y.Account).Name, IsTaxTransaction = y.IsTaxTransaction }).ToArray(),
            }).ToArray();
        }

        public IEnumerator<Entry> GetEnumerator() => ((IEnumerable<Entry>)entries).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        // The built-in accounts the transactions post to.
        public static readonly Guid CashAtBank = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f01");
        public static readonly Guid CashOnHand = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f02");
        public static readonly Guid AccountsReceivable = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f03");
        public static readonly Guid AccountsPayable = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f04");
        public static readonly Guid Suspense = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f05");
        public static readonly Guid RetainedEarnings = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f06");
        public static readonly Guid CapitalAccounts = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f07");
        public static readonly Guid TaxPayable = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f08");
        public static readonly Guid InventoryOnHand = new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e5f09");

        /// <summary>The general ledger of a business on a basis (ManagerServer.Extensions.Transactions.GetTransactions, the
        /// server's, which sets it at its start): what the queries below read.</summary>
        public static Func<ObjectStore, Guid, AccountingBasis, Extensions.Transaction[]> Ledger;

        /// <summary>The ledger's postings (on the accrual basis but where the cash basis is asked for), each under the account
        /// the summary shows: a customer's and a supplier's credits under receivables and payables, each with its
        /// sub-account (the bank or cash account, customer, supplier, item, asset, payer, employee, member, special account).
        /// Amount is the base amount; AccountAmount the sub-account's own (a foreign currency bank account's).</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetTransactions(ObjectStore objects, Guid fileId, AccountingBasis basis = AccountingBasis.Accrual) =>
            Ledger(objects, fileId, basis == AccountingBasis.Cash ? AccountingBasis.Cash : AccountingBasis.Accrual).Select(Project);

        internal static GeneralLedgerTransaction Project(Extensions.Transaction t)
        {
            var a = t.Account;
            var (account, subaccount) =
                a == CashAtBank ? (a, t.BankAccount) :
                a == CashOnHand ? (a, t.CashAccount) :
                a == AccountsReceivable || a == ChartOfAccounts.CustomerCredits ? (AccountsReceivable, t.Customer) :
                a == AccountsPayable || a == ChartOfAccounts.SupplierCredits ? (AccountsPayable, t.Supplier) :
                a == InventoryOnHand ? (a, t.InventoryItem) :
                a == ChartOfAccounts.ExpenseClaims ? (a, t.ExpenseClaimPayer) :
                a == CapitalAccounts ? (a, t.Member) :
                a == ChartOfAccounts.FixedAssets || a == ChartOfAccounts.AccumulatedDepreciation ? (a, t.FixedAsset) :
                a == ChartOfAccounts.EmployeeClearingAccount ? (a, t.Employee) :
                (a, t.SpecialAccount);
            return new GeneralLedgerTransaction
            {
                Source = t.Key ?? Guid.Empty,
                TransactionType = t.Type,
                Date = t.Date,
                Account = account,
                Subaccount = subaccount,
                MemberAccount = t.MemberAccount,
                Description = t.Description,
                Reference = t.Reference,
                Contact = t.Contact,
                Amount = t.BaseAmount,
                AccountAmount = t.AccountAmount,
                TransactionAmount = t.TransactionAmount,
                TransactionCurrency = t.TransactionCurrency,
                TrackingCode = t.TrackingCode,
                Tax = t.IsTaxTransaction ? null : t.Tax,
                BaseTaxAmount = t.BaseTaxAmount,
                IsTaxTransaction = t.IsTaxTransaction,
                Qty = account == InventoryOnHand ? t.Qty : null,
                Invoice = t.SalesInvoice ?? t.PurchaseInvoice,
                IsCashTransaction = t.IsCashTransaction,
                IsOpeningBalance = t.IsOpeningBalance,
                Disbursement = t.Disbursement,
                DisbursementStatus = t.DisbursementStatus,
                Customer = t.Customer,
                IsBalancing = t.Key != null && (t.SalesInvoice == t.Key || t.PurchaseInvoice == t.Key || t.Type == TransactionType.ExpenseClaim && a == ChartOfAccounts.ExpenseClaims),
            };
        }

        /// <summary>Quantity times unit amount (the amount alone when no quantity), less the discount.</summary>
        public static decimal LineTotal(TransactionLine line) => (line.Qty ?? 1m) * line.Amount - (line.DiscountAmount ?? 0m);

        /// <summary>The balance of each account (debits positive) as at the date (all when null).</summary>
        public static Dictionary<Guid, decimal> GetBalances(ObjectStore objects, Guid fileId, DateTime? asAt = null) =>
            GetTransactions(objects, fileId).Where(x => asAt == null || x.Date <= asAt.Value).GroupBy(x => x.Account).ToDictionary(x => x.Key, x => x.Sum(y => y.Amount));

        /// <summary>The balance of each sub-account (bank account, customer, supplier) of one account, in its own currency.</summary>
        public static Dictionary<Guid, decimal> GetSubaccountBalances(ObjectStore objects, Guid fileId, Guid account, DateTime? asAt = null) =>
            GetTransactions(objects, fileId).Where(x => x.Account == account && x.Subaccount != null && (asAt == null || x.Date <= asAt.Value)).GroupBy(x => x.Subaccount.Value).ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount));

        /// <summary>What is still owed on each invoice (a sales invoice's by the customer, a purchase invoice's to the
        /// supplier), from the receivables and payables of the ledger.</summary>
        public static Dictionary<Guid, decimal> GetBalancesDue(ObjectStore objects, Guid fileId) =>
            GetTransactions(objects, fileId).Where(x => x.Invoice != null && (x.Account == AccountsReceivable || x.Account == AccountsPayable))
                .GroupBy(x => x.Invoice.Value).ToDictionary(x => x.Key, x => x.Sum(y => y.Account == AccountsPayable ? -y.AccountAmount : y.AccountAmount));

        /// <summary>The accounts with their balances, grouped as the summary shows them.</summary>
        public static GeneralLedgerAccount[] GetAccounts(ObjectStore objects, Guid fileId)
        {
            var all = objects.Get(fileId).ToArray();
            var balances = GetBalances(objects, fileId);
            var accounts = new List<GeneralLedgerAccount>
            {
                new GeneralLedgerAccount { Key = CashAtBank, Name = "Cash at bank", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.CashAtBank },
                new GeneralLedgerAccount { Key = CashOnHand, Name = "Cash on hand", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.CashOnHand },
                new GeneralLedgerAccount { Key = AccountsReceivable, Name = "Accounts receivable", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.Trade },
                new GeneralLedgerAccount { Key = AccountsPayable, Name = "Accounts payable", Category = ChartOfAccountsCategory.Liabilities, ControlAccountType = Model.Enums.ControlAccountType.Payables },
                new GeneralLedgerAccount { Key = RetainedEarnings, Name = "Retained earnings", Category = ChartOfAccountsCategory.Equity },
                new GeneralLedgerAccount { Key = CapitalAccounts, Name = "Capital accounts", Category = ChartOfAccountsCategory.Equity },
                new GeneralLedgerAccount { Key = TaxPayable, Name = "Tax payable", Category = ChartOfAccountsCategory.Liabilities },
                new GeneralLedgerAccount { Key = Suspense, Name = "Suspense", Category = ChartOfAccountsCategory.Assets },
            };
            if (all.OfType<InventoryItem>().Any())
                accounts.Add(new GeneralLedgerAccount { Key = InventoryOnHand, Name = "Inventory on hand", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.Inventory });
            if (all.OfType<FixedAsset>().Any())
                accounts.AddRange(new[]
                {
                    new GeneralLedgerAccount { Key = ChartOfAccounts.FixedAssets, Name = "Fixed assets, at cost", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.FixedAssets },
                    new GeneralLedgerAccount { Key = ChartOfAccounts.FixedAssetsAccumulatedDepreciation, Name = "Fixed assets, accumulated depreciation", Category = ChartOfAccountsCategory.Assets },
                });
            if (balances.ContainsKey(ChartOfAccounts.ExpenseClaims))
                accounts.Add(new GeneralLedgerAccount { Key = ChartOfAccounts.ExpenseClaims, Name = "Expense claims", Category = ChartOfAccountsCategory.Liabilities });
            // The other built-in accounts, once the ledger posts to them.
            foreach (var (key, name, category) in new[]
            {
                (ChartOfAccounts.DisbursementsRecoverable, "Disbursements recoverable", ChartOfAccountsCategory.Assets), (ChartOfAccounts.DisbursementsIncome, "Disbursements income", ChartOfAccountsCategory.Income),
                (ChartOfAccounts.UnrecoverableDisbursements, "Unrecoverable disbursements", ChartOfAccountsCategory.Expenses), (ChartOfAccounts.InventorySales, "Inventory sales", ChartOfAccountsCategory.Income),
                (ChartOfAccounts.PurchasesInventory, "Inventory - cost", ChartOfAccountsCategory.Expenses), (ChartOfAccounts.CurrencyGainLoss, "Foreign exchange gain (loss)", ChartOfAccountsCategory.Income),
                (ChartOfAccounts.GainLossOnDisposal, "Gain (loss) on disposal of assets", ChartOfAccountsCategory.Income), (ChartOfAccounts.Depreciation, "Depreciation", ChartOfAccountsCategory.Expenses),
                (ChartOfAccounts.IntangibleAssetsAccumulatedAmortization, "Intangible assets, accumulated amortization", ChartOfAccountsCategory.Assets), (ChartOfAccounts.Amortization, "Amortization", ChartOfAccountsCategory.Expenses),
                (ChartOfAccounts.WithholdingTax, "Withholding tax receivable", ChartOfAccountsCategory.Assets), (ChartOfAccounts.WagesAndSalaries, "Wages and salaries", ChartOfAccountsCategory.Expenses),
                (ChartOfAccounts.PayrollLiabilities, "Payroll liabilities", ChartOfAccountsCategory.Liabilities), (ChartOfAccounts.EmployeeClearingAccount, "Employee clearing account", ChartOfAccountsCategory.Liabilities),
                (ChartOfAccounts.WorkInProgress, "Work in progress", ChartOfAccountsCategory.Assets), (ChartOfAccounts.WorkInProgressMovement, "Work in progress movement", ChartOfAccountsCategory.Income),
                (ChartOfAccounts.WorkInProgressIncome, "Work in progress income", ChartOfAccountsCategory.Income),
            })
                if (balances.ContainsKey(key))
                    accounts.Add(new GeneralLedgerAccount { Key = key, Name = name, Category = category });
            accounts.AddRange(all.OfType<BalanceSheetAccount>().Select(x => new GeneralLedgerAccount { Key = x.Key, Name = x.Name, Category = ChartOfAccountsCategory.Assets, ControlAccountType = x.ControlAccount ? x.ControlAccountType : null }));
            // A profit and loss account is income while its balance is a credit, an expense while a debit.
            accounts.AddRange(all.OfType<ProfitAndLossStatementAccount>().Select(x => new GeneralLedgerAccount { Key = x.Key, Name = x.Name, Category = balances.TryGetValue(x.Key, out var b) && b > 0 ? ChartOfAccountsCategory.Expenses : ChartOfAccountsCategory.Income }));
            // A built-in account renamed on its control account form goes by its new name.
            var names = all.OfType<BalanceSheetControlAccount>().Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToDictionary(x => x.Key, x => x.Name);
            foreach (var a in accounts)
            {
                a.Balance = balances.TryGetValue(a.Key, out var b) ? b : 0m;
                if (names.TryGetValue(a.Key, out var name))
                    a.Name = name;
            }
            return accounts.ToArray();
        }
    }

    public static class GeneralLedgerExtensions
    {
        /// <summary>The postings one purchase invoice makes, as entered (a template's, not stored; before the ledger splits
        /// tax off), over the business's objects.</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetGeneralLedgerTransactions(this PurchaseInvoice invoice, IEnumerable<Model.Object> objects)
        {
            var context = new Extensions.GeneralLedgerContext(objects);
            return ((Extensions.ITransaction)invoice).GetTransactions(context).Select(x =>
            {
                context.PopulateAccountAmount(x);
                context.PopulateBaseAmount(x);
                return GeneralLedger.Project(x);
            });
        }
    }
}
