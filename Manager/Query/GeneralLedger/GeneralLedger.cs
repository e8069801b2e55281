using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;

namespace Manager.Query.GeneralLedger
{
    using TransactionType = Manager.Extensions.TransactionType;

    /// <summary>One posting: a debit (positive) or credit (negative) to an account, and to a sub-account
    /// (the bank account, the customer) where the account is a control account; BaseAmount is in the base currency.
    /// The postings a GeneralLedger lists also name the objects they come from and are made to.</summary>
    public sealed class GeneralLedgerTransaction : Posting
    {
        public Guid Source;
        public TransactionType TransactionType;
        public Guid Account;
        public Guid? Subaccount;
        public Guid? SubAccount => Subaccount;
        public Guid? MemberAccount;
        /// <summary>The tracking code of the line the posting comes from (none for the bank or control account side).</summary>
        public Guid? TrackingCode;
        /// <summary>On an inventory or investment posting: the quantity of the item moved in (out when negative).</summary>
        public decimal? Qty;
        /// <summary>The posting that balances a transaction's lines (an invoice's receivable or payable, a claim's amount owed).</summary>
        public bool IsBalancing;
        /// <summary>The amount in the transaction's currency (none: the base currency); postings are made in it.</summary>
        public decimal TransactionAmount;
        public Guid? TransactionCurrency;
        /// <summary>The amount in the currency of the posting's account (a bank or cash account's own).</summary>
        public decimal AccountAmount;
        /// <summary>That currency: a ForeignCurrency of the business, else the BaseCurrency (a GeneralLedger's postings).</summary>
        public NamedObject AccountCurrency;
        internal Guid? AccountCurrencyKey, ForeignExchangeRevaluationCurrencyKey;
        /// <summary>The currency whose realized gain (loss) the posting books (a revaluation's).</summary>
        public ForeignCurrency ForeignExchangeRevaluationCurrency;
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

        // What the posting names, by key.
        public Guid? BankAccount;
        public Guid? SpecialAccount;
        public Guid? FixedAsset;
        public Guid? Employee;
        public Guid? SalesInvoice;
        public Guid? PurchaseInvoice;
        public Guid? ExpenseClaimPayer;
        public Guid? NonInventoryItem;
        public Guid? InventoryLocation;
        public string TaxComponent;
        /// <summary>The inventory item a line names (on its sale too, which is no posting to inventory on hand, whose item
        /// InventoryItem names).</summary>
        internal Guid? Item;
        /// <summary>A sale of an inventory item (a line of a sales invoice or receipt), not a purchase.</summary>
        public bool IsSale;
        /// <summary>The cost of inventory sold the ledger moves off inventory on hand for a sale.</summary>
        public bool IsCostOfGoodsSold;
        public bool IsBillableExpense => Account == ChartOfAccounts.DisbursementsRecoverable;
        public Guid? TaxCode => Tax;
        public Guid? CapitalAccount => Account == GeneralLedger.CapitalAccounts ? Subaccount : null;
        public Guid? CapitalSubaccount => MemberAccount;

        // What the posting names, as the business's objects (a GeneralLedger's postings).
        public IGeneralLedgerAccount GeneralLedgerAccount;
        /// <summary>The balance sheet account the posting is in: its account, retained earnings for a profit and loss account's.</summary>
        public IBalanceSheetAccount BalanceSheetAccount => GeneralLedgerAccount is IBalanceSheetAccount account && !GeneralLedgerAccount.IsProfitAndLossAccount ? account
            : new GeneralLedgerAccount { Key = GeneralLedger.RetainedEarnings, Name = "Retained earnings", Category = ChartOfAccountsCategory.Equity };
        /// <summary>The object the posting comes from.</summary>
        public Model.Object Transaction;
        public CashAccount CashAccount;
        public InventoryItem InventoryItem;
        public Supplier Supplier;
        public Investment Investment;
        public TransactionLine TransactionLine;
        /// <summary>The purchase order a quantity on order comes from, the goods receipt a quantity received comes from.</summary>
        public PurchaseOrder PurchaseOrderAsTransaction;
        public GoodsReceipt GoodsReceipt;
        public GeneralLedger.Entry.ContraTransaction[] ContraTransactions;
        /// <summary>The object the posting comes from where it is a receipt (bank, cash or newer), a payment, a sales or a purchase invoice.</summary>
        public Model.Object Receipt => Transaction is BankReceipt or CashReceipt or Model.Receipt ? Transaction : null;
        public Model.Object Payment => Transaction is BankPayment or CashPayment or Model.Payment ? Transaction : null;
        public SalesInvoice SalesInvoiceAsTransaction => Transaction as SalesInvoice;
        public PurchaseInvoice PurchaseInvoiceAsTransaction => Transaction as PurchaseInvoice;

        public bool IsAutomaticCostOfGoodsSalesTransaction => IsCostOfGoodsSold;
        /// <summary>A posting of money received or paid: the cash flow statement's operating section shows it as cash, not as
        /// an adjustment to profit.</summary>
        public bool IsCashFlowStatementIndirectMethodTransaction => IsCashTransaction;

        /// <summary>On a posting to intangible assets, at cost: the asset.</summary>
        public Guid? IntangibleAsset;
        // Kept on the copies the inventory revaluation worksheet makes; the ledger names none of these.
        public Guid? Division;
        public Guid? PayslipEarningsItem;
        public Guid? PayslipDeductionItem;
        public Guid? PayslipContributionItem;
        public Guid? InventoryKit;
        public Guid? SalesOrder;
        public Guid? PurchaseOrder;
        public Guid? Project;
        public Guid? ReportingCategory;
        public Guid? ReportingCategoryReversed;
        public Guid? AccrualBasisTransaction;
        public bool IsReversedTaxTransaction;
        public bool CashBasisAdjustment;
        public decimal? CostOfGoodsSoldQty;
        public DateTime OriginalDate;

        public GeneralLedgerTransaction()
        {
        }

        /// <summary>A posting of the amounts given, naming what another names (a part of it).</summary>
        public GeneralLedgerTransaction(Database database, DateTime date, decimal baseAmount, Model.BaseCurrency baseCurrency, IGeneralLedgerAccount generalLedgerAccount, Model.Object transaction,
            Guid? bankAccount, Guid? specialAccount, Guid? capitalAccount, Guid? taxCode, Guid? division, Guid? intangibleAsset, Guid? fixedAsset, InventoryItem inventoryItem, Guid? inventoryLocation,
            Guid? customer, Supplier supplier, Guid? employee, Guid? salesInvoice, Guid? purchaseInvoice, Guid? expenseClaimPayer, Guid? payslipEarningsItem, Guid? payslipDeductionItem,
            Guid? payslipContributionItem, Guid? inventoryKit, decimal? qty, bool isBalancing, decimal transactionAmount, decimal accountAmount, NamedObject accountCurrency, TransactionLine transactionLine,
            Guid? capitalSubaccount, bool isTaxTransaction, bool isReversedTaxTransaction, bool isCostOfGoodsSold, decimal? costOfGoodsSoldQty, Guid? nonInventoryItem,
            ForeignCurrency foreignExchangeRevaluationCurrency, GeneralLedger.Entry.ContraTransaction[] contraTransactions, bool isBillableExpense, string taxComponent, Guid? accrualBasisTransaction,
            Guid? salesOrder, Guid? purchaseOrder, bool cashBasisAdjustment, DateTime originalDate, Guid? project, Guid? reportingCategory, Guid? reportingCategoryReversed)
        {
            (Date, BaseAmount, GeneralLedgerAccount, Account, Transaction, Source) = (date, baseAmount, generalLedgerAccount, generalLedgerAccount?.Key ?? Guid.Empty, transaction, transaction?.Key ?? Guid.Empty);
            (BankAccount, SpecialAccount, Tax, Division, IntangibleAsset, FixedAsset, InventoryItem, InventoryLocation) = (bankAccount, specialAccount, taxCode, division, intangibleAsset, fixedAsset, inventoryItem, inventoryLocation);
            (Customer, Supplier, Employee, SalesInvoice, PurchaseInvoice, ExpenseClaimPayer) = (customer, supplier, employee, salesInvoice, purchaseInvoice, expenseClaimPayer);
            (PayslipEarningsItem, PayslipDeductionItem, PayslipContributionItem, InventoryKit, Qty, IsBalancing) = (payslipEarningsItem, payslipDeductionItem, payslipContributionItem, inventoryKit, qty, isBalancing);
            (TransactionAmount, AccountAmount, AccountCurrency, TransactionLine, MemberAccount) = (transactionAmount, accountAmount, accountCurrency, transactionLine, capitalSubaccount);
            (IsTaxTransaction, IsReversedTaxTransaction, IsCostOfGoodsSold, CostOfGoodsSoldQty, NonInventoryItem) = (isTaxTransaction, isReversedTaxTransaction, isCostOfGoodsSold, costOfGoodsSoldQty, nonInventoryItem);
            (ForeignExchangeRevaluationCurrency, ContraTransactions, TaxComponent, AccrualBasisTransaction) = (foreignExchangeRevaluationCurrency, contraTransactions, taxComponent, accrualBasisTransaction);
            (SalesOrder, PurchaseOrder, CashBasisAdjustment, OriginalDate, Project, ReportingCategory, ReportingCategoryReversed) = (salesOrder, purchaseOrder, cashBasisAdjustment, originalDate, project, reportingCategory, reportingCategoryReversed);
            Subaccount = bankAccount ?? inventoryItem?.Key ?? customer ?? supplier?.Key ?? fixedAsset ?? employee ?? expenseClaimPayer ?? capitalAccount ?? specialAccount;
            TransactionCurrency = baseCurrency?.Currency;
        }
    }

    /// <summary>An account as the summary lists it, with its balance: a built-in account, or the business's own.</summary>
    public interface IGeneralLedgerAccount
    {
        Guid Key { get; }
        string Name { get; }
        ChartOfAccountsCategory Category { get; }
        bool IsCashOnHand => Key == GeneralLedger.CashOnHand;
        bool IsCashAtBank => Key == GeneralLedger.CashAtBank;
        bool IsAccountsReceivable => Key == GeneralLedger.AccountsReceivable;
        bool IsAccountsPayable => Key == GeneralLedger.AccountsPayable;
        bool IsInventoryOnHand => Key == GeneralLedger.InventoryOnHand;
        bool IsControlAccountForInvestments => Key == ChartOfAccounts.Investments;
        bool IsProfitAndLossAccount => Category == ChartOfAccountsCategory.Income || Category == ChartOfAccountsCategory.Expenses;
        /// <summary>Investments and assets are investing, the members' capital financing, the others operating.</summary>
        CashFlowStatementAccountCategory CashFlowStatementCategory =>
            Key == ChartOfAccounts.Investments || Key == ChartOfAccounts.FixedAssets || Key == ChartOfAccounts.AccumulatedDepreciation || Key == ChartOfAccounts.IntangibleAssets ? CashFlowStatementAccountCategory.Investing
            : Key == GeneralLedger.CapitalAccounts ? CashFlowStatementAccountCategory.Financing : CashFlowStatementAccountCategory.Operating;
        string GetName() => Name;
        string GetCodeAndName() => Name;
    }

    /// <summary>An account of the balance sheet; a bank's or cash account's postings may be kept in a foreign currency.</summary>
    public interface IBalanceSheetAccount : IGeneralLedgerAccount
    {
        bool CanHaveCurrencyAmount => Key == GeneralLedger.CashAtBank || Key == GeneralLedger.CashOnHand;
    }

    public sealed class GeneralLedgerAccount : IBalanceSheetAccount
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

    /// <summary>The ledger of one business: every posting its transactions make, in double entry, each naming the account
    /// (the business's own account object where it is one), the object it comes from, the objects it is made to and the
    /// postings that object makes to the other accounts.</summary>
    public sealed class GeneralLedger : IEnumerable<GeneralLedgerTransaction>
    {
        /// <summary>What the cash accounts' lists show of a transaction's other postings.</summary>
        public static class Entry
        {
            public sealed class ContraTransaction
            {
                /// <summary>The account's name.</summary>
                public string Account;
                public bool IsTaxTransaction;
            }
        }

        readonly GeneralLedgerTransaction[] entries;
        readonly Guid fileId;
        readonly Model.Object[] objects;

        public GeneralLedger(Guid? fileId)
        {
            var store = new ObjectStore();
            this.fileId = fileId ?? Guid.Empty;
            objects = store.Get(this.fileId).ToArray();
            var all = Objects(objects);
            var accounts = GetAccounts(store, this.fileId).ToDictionary(x => x.Key);
            var postings = GetTransactions(store, this.fileId).ToArray();
            var bySource = postings.ToLookup(x => x.Source);
            foreach (var x in postings)
            {
                Name(x, all, accounts);
                // Every posting of a cash transaction is of its cash account.
                x.CashAccount ??= bySource[x.Source].Where(y => y.Account == CashOnHand).Select(y => y.Subaccount).Distinct().SingleOrDefault() is Guid cash ? all.GetValueOrDefault(cash) as CashAccount : null;
                // A posting to another bank or cash account (a transfer's other side, to Cash on hand too) goes by that account's name.
                x.ContraTransactions = bySource[x.Source].Where(y => y.Account != x.Account || y.Subaccount != x.Subaccount).Select(y => new Entry.ContraTransaction
                    { Account = (all.GetValueOrDefault(y.Subaccount ?? Guid.Empty) as BankOrCashAccount)?.ToString() ?? Account(y.Account, all, accounts).Name, IsTaxTransaction = y.IsTaxTransaction }).ToArray();
                // The cost the ledger moves off inventory on hand for an item the same transaction sells.
                x.IsCostOfGoodsSold = x.Item != null && (x.Account == InventoryOnHand || x.Account == ChartOfAccounts.PurchasesInventory) && !x.IsSale
                    && bySource[x.Source].Any(y => y.IsSale && y.Item == x.Item);
            }
            entries = postings;
        }

        GeneralLedger(GeneralLedger ledger, IEnumerable<GeneralLedgerTransaction> entries) => (fileId, objects, this.entries) = (ledger.fileId, ledger.objects, entries.ToArray());

        internal static Dictionary<Guid, Model.Object> Objects(IEnumerable<Model.Object> objects) => objects.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First());

        /// <summary>The account of a key: the business's own account object, else the built-in one.</summary>
        static IGeneralLedgerAccount Account(Guid key, Dictionary<Guid, Model.Object> all, Dictionary<Guid, GeneralLedgerAccount> accounts) =>
            all.TryGetValue(key, out var o) && o is IGeneralLedgerAccount own ? own : accounts.TryGetValue(key, out var a) ? a : new GeneralLedgerAccount { Key = key };

        /// <summary>Names on a posting the objects its keys are of.</summary>
        internal static GeneralLedgerTransaction Name(GeneralLedgerTransaction x, Dictionary<Guid, Model.Object> all, Dictionary<Guid, GeneralLedgerAccount> accounts)
        {
            T Get<T>(Guid? key) where T : Model.Object => key != null && all.TryGetValue(key.Value, out var o) ? o as T : null;
            x.GeneralLedgerAccount = Account(x.Account, all, accounts);
            x.Transaction ??= Get<Model.Object>(x.Source);
            x.CashAccount = x.Account == CashOnHand ? Get<CashAccount>(x.Subaccount) : null;
            x.InventoryItem ??= x.Account == InventoryOnHand ? Get<InventoryItem>(x.Subaccount) : null;
            x.Investment ??= x.Account == ChartOfAccounts.Investments ? Get<Investment>(x.Subaccount) : null;
            // A purchase's postings are all of its supplier.
            x.Supplier ??= x.Transaction switch
            {
                PurchaseInvoice i => Get<Supplier>(i.From),
                DebitNote d => Get<Supplier>(d.Supplier),
                BankPayment p => Get<Supplier>(p.Supplier),
                PurchaseOrder o => Get<Supplier>(o.Supplier),
                GoodsReceipt r => Get<Supplier>(r.Supplier),
                _ => x.Account == AccountsPayable ? Get<Supplier>(x.Subaccount) : null,
            };
            x.InventoryLocation ??= x.Transaction switch
            {
                CashTransaction c => c.InventoryLocation,
                BankReceipt r => r.InventoryLocation,
                BankPayment p => p.InventoryLocation,
                _ => null,
            };
            x.AccountCurrency ??= Get<ForeignCurrency>(x.AccountCurrencyKey) ?? (NamedObject)Get<Model.BaseCurrency>(Serialization.BaseCurrency) ?? new Model.BaseCurrency { Key = Serialization.BaseCurrency };
            x.ForeignExchangeRevaluationCurrency ??= Get<ForeignCurrency>(x.ForeignExchangeRevaluationCurrencyKey);
            x.OriginalDate = x.Date;
            return x;
        }

        public IEnumerator<GeneralLedgerTransaction> GetEnumerator() => ((IEnumerable<GeneralLedgerTransaction>)entries).GetEnumerator();

        // The postings the reports derive from the ledger's. The ledger (ManagerServer.Extensions.Transactions) already costs
        // the inventory sold and disposes of the fixed assets disposed of (the intangible assets hold no disposal): its
        // postings are these.

        public GeneralLedger CalculateInventoryCostOfGoodsSold() => this;

        public GeneralLedger DisposeFixedAssets() => this;

        public GeneralLedger DisposeIntangibleAssets() => this;

        /// <summary>The ledger as if each sale of an investment were booked at the average cost of its units: what it
        /// fetched above (below) that cost moves from the investment to gains on investments, on the sale's date. The gains
        /// booked by hand (investment revaluations), which this stands in for, are left out.</summary>
        public GeneralLedger CalculateCapitalGainsOnInvestments()
        {
            var gains = new List<GeneralLedgerTransaction>();
            var all = Objects(objects);
            var accounts = GetAccounts(new ObjectStore(), fileId).ToDictionary(x => x.Key);
            var baseCurrency = new Database(objects).Single<Model.BaseCurrency>();
            foreach (var investment in entries.Where(x => x.Account == ChartOfAccounts.Investments && x.Investment != null && !(x.Transaction is InvestmentRevaluation)).GroupBy(x => x.Investment))
            {
                decimal cost = 0, units = 0;
                // Within a date, units bought come before units sold.
                foreach (var t in investment.OrderBy(x => x.Date).ThenBy(x => x.Qty.GetValueOrDefault() < 0))
                {
                    var qty = t.Qty.GetValueOrDefault();
                    if (qty < 0 && units > 0)
                    {
                        var sold = baseCurrency.Round(cost / units * -qty);
                        var gain = -(t.BaseAmount + sold);
                        cost -= sold;
                        if (gain != 0)
                            foreach (var (account, amount) in new[] { (ChartOfAccounts.Investments, gain), (ChartOfAccounts.GainsOnInvestments, -gain) })
                                gains.Add(Name(new GeneralLedgerTransaction { Source = t.Source, TransactionType = t.TransactionType, Date = t.Date, Description = t.Description, Account = account,
                                    Subaccount = account == ChartOfAccounts.Investments ? investment.Key.Key : null, Qty = account == ChartOfAccounts.Investments ? 0 : null,
                                    BaseAmount = amount, TransactionAmount = amount, AccountAmount = amount, TransactionCurrency = baseCurrency.Currency, Investment = investment.Key }, all, accounts));
                    }
                    else
                        cost += t.BaseAmount;
                    units += qty;
                }
            }
            return new GeneralLedger(this, entries.Where(x => !(x.Transaction is InvestmentRevaluation)).Concat(gains));
        }

        /// <summary>The ledger with the bank and cash accounts kept in a foreign currency revalued at the rates in force: their
        /// balance as at the day before the period at that day's rate, and its change to the balance as at the period's end at
        /// the end's rate, against foreign exchange gain (loss).</summary>
        public GeneralLedger RevaluateForeignExchangeAccounts(DateTime from, DateTime to)
        {
            var context = new Extensions.GeneralLedgerContext(objects);
            var rates = Query.GeneralLedgerContext.GetGeneralLedgerContext(objects);
            var all = Objects(objects);
            var accounts = GetAccounts(new ObjectStore(), fileId).ToDictionary(x => x.Key);
            var revaluations = new List<GeneralLedgerTransaction>();
            foreach (var (key, currency) in context.ForeignCurrencyAccounts)
            {
                var account = context.CashAccounts.ContainsKey(key) ? CashOnHand : CashAtBank;
                decimal Revaluation(DateTime date)
                {
                    var postings = entries.Where(x => x.Account == account && x.Subaccount == key && x.Date <= date).ToArray();
                    return rates.GetExchangeRate(currency, date) is decimal rate && rate > 0 ? context.Round(postings.Sum(x => x.AccountAmount) / rate) - postings.Sum(x => x.BaseAmount) : 0;
                }
                var opening = Revaluation(from.AddDays(-1));
                foreach (var (date, amount) in new[] { (from.AddDays(-1), opening), (to, Revaluation(to) - opening) })
                    if (amount != 0)
                        foreach (var (ledgerAccount, value) in new[] { (account, amount), (ChartOfAccounts.CurrencyGainLoss, -amount) })
                            revaluations.Add(Name(new GeneralLedgerTransaction { Date = date, Description = "Foreign exchange revaluation", Account = ledgerAccount, Subaccount = ledgerAccount == account ? key : null,
                                BankAccount = ledgerAccount == CashAtBank ? key : null, BaseAmount = value, TransactionCurrency = context.BaseCurrency, TransactionAmount = value,
                                ForeignExchangeRevaluationCurrency = all.GetValueOrDefault(currency) as ForeignCurrency }, all, accounts));
            }
            return new GeneralLedger(this, entries.Concat(revaluations));
        }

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
                a == ChartOfAccounts.IntangibleAssets ? (a, t.IntangibleAsset) :
                a == ChartOfAccounts.EmployeeClearingAccount ? (a, t.Employee) :
                a == ChartOfAccounts.Investments ? (a, t.Investment) :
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
                BaseAmount = t.BaseAmount,
                AccountAmount = t.AccountAmount,
                AccountCurrencyKey = t.AccountCurrency,
                ForeignExchangeRevaluationCurrencyKey = t.ForeignExchangeRevaluationCurrency,
                TransactionAmount = t.TransactionAmount,
                TransactionCurrency = t.TransactionCurrency,
                TrackingCode = t.TrackingCode,
                Tax = t.IsTaxTransaction ? null : t.Tax,
                BaseTaxAmount = t.BaseTaxAmount,
                IsTaxTransaction = t.IsTaxTransaction,
                Qty = account == InventoryOnHand || account == ChartOfAccounts.Investments ? t.Qty : null,
                Invoice = t.SalesInvoice ?? t.PurchaseInvoice,
                IsCashTransaction = t.IsCashTransaction,
                IsOpeningBalance = t.IsOpeningBalance,
                Disbursement = t.Disbursement,
                DisbursementStatus = t.DisbursementStatus,
                Customer = t.Customer,
                BankAccount = t.BankAccount,
                SpecialAccount = t.SpecialAccount,
                FixedAsset = t.FixedAsset,
                IntangibleAsset = t.IntangibleAsset,
                Employee = t.Employee,
                SalesInvoice = t.SalesInvoice,
                PurchaseInvoice = t.PurchaseInvoice,
                ExpenseClaimPayer = t.ExpenseClaimPayer,
                NonInventoryItem = t.Item,
                TaxComponent = t.TaxComponent,
                Item = t.InventoryItem,
                IsSale = t.IsSale,
                TransactionLine = t.TransactionLine,
                IsBalancing = t.Key != null && (account == AccountsReceivable && t.SalesInvoice == t.Key || account == AccountsPayable && t.PurchaseInvoice == t.Key || t.Type == TransactionType.ExpenseClaim && a == ChartOfAccounts.ExpenseClaims),
            };
        }

        /// <summary>Quantity times unit amount (the amount alone when no quantity), less the discount.</summary>
        public static decimal LineTotal(TransactionLine line) => (line.Qty ?? 1m) * line.Amount / 100 * (100 - (line.Discount ?? 0m)) - (line.DiscountAmount ?? 0m);

        /// <summary>The balance of each account (debits positive) as at the date (all when null).</summary>
        public static Dictionary<Guid, decimal> GetBalances(ObjectStore objects, Guid fileId, DateTime? asAt = null) =>
            GetTransactions(objects, fileId).Where(x => asAt == null || x.Date <= asAt.Value).GroupBy(x => x.Account).ToDictionary(x => x.Key, x => x.Sum(y => y.BaseAmount));

        /// <summary>The balance of each sub-account (bank account, customer, supplier) of one account, in its own currency.</summary>
        public static Dictionary<Guid, decimal> GetSubaccountBalances(ObjectStore objects, Guid fileId, Guid account, DateTime? asAt = null) =>
            GetTransactions(objects, fileId).Where(x => x.Account == account && x.Subaccount != null && (asAt == null || x.Date <= asAt.Value)).GroupBy(x => x.Subaccount.Value).ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount));

        /// <summary>What is still owed on each invoice (a sales invoice's by the customer, a purchase invoice's to the
        /// supplier), from the receivables and payables of the ledger.</summary>
        public static Dictionary<Guid, decimal> GetBalancesDue(ObjectStore objects, Guid fileId) =>
            GetTransactions(objects, fileId).Where(x => x.Invoice != null && (x.Account == AccountsReceivable || x.Account == AccountsPayable))
                .GroupBy(x => x.Invoice.Value).ToDictionary(x => x.Key, x => x.Sum(y => y.Account == AccountsPayable ? -y.AccountAmount : y.AccountAmount));

        /// <summary>The key of the chart of accounts' group of a category (a balance sheet account's Group names it).</summary>
        public static Guid Group(ChartOfAccountsCategory category) => new Guid("2f6a5a3e-4b1c-4d4e-9a7e-1c2b3d4e6f" + ((int)category).ToString("x2"));

        /// <summary>The built-in accounts' names (null where none is given) and groups from their control account forms, by key.</summary>
        public static Dictionary<Guid, (string Name, Guid? Group)> ControlAccounts(IEnumerable<Model.Object> all) =>
            all.OfType<BalanceSheetControlAccount>().Select(x => (x.Key, x.Name, x.Group)).Concat(all.OfType<ProfitAndLossStatementControlAccount>().Select(x => (x.Key, x.Name, x.Group)))
                .ToDictionary(x => x.Key, x => (string.IsNullOrWhiteSpace(x.Name) ? null : x.Name, x.Group));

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
                new GeneralLedgerAccount { Key = CapitalAccounts, Name = "Capital accounts", Category = ChartOfAccountsCategory.Equity, ControlAccountType = Model.Enums.ControlAccountType.NonTrade },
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
            if (all.OfType<IntangibleAsset>().Any())
                accounts.Add(new GeneralLedgerAccount { Key = ChartOfAccounts.IntangibleAssets, Name = "Intangible assets, at cost", Category = ChartOfAccountsCategory.Assets, ControlAccountType = Model.Enums.ControlAccountType.IntangibleAssets });
            if (balances.ContainsKey(ChartOfAccounts.ExpenseClaims))
                accounts.Add(new GeneralLedgerAccount { Key = ChartOfAccounts.ExpenseClaims, Name = "Expense claims", Category = ChartOfAccountsCategory.Liabilities, ControlAccountType = Model.Enums.ControlAccountType.NonTrade });
            // The other built-in accounts, once the ledger posts to them (the employee clearing account, as the members' and payers', of
            // the employees its postings name).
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
                (ChartOfAccounts.WorkInProgressIncome, "Work in progress income", ChartOfAccountsCategory.Income), (ChartOfAccounts.Investments, "Investments", ChartOfAccountsCategory.Assets),
                (ChartOfAccounts.GainsOnInvestments, "Gain (loss) on investments", ChartOfAccountsCategory.Income), (ChartOfAccounts.LatePaymentFees, "Late payment fees", ChartOfAccountsCategory.Income),
            })
                if (balances.ContainsKey(key))
                    accounts.Add(new GeneralLedgerAccount { Key = key, Name = name, Category = category, ControlAccountType = key == ChartOfAccounts.EmployeeClearingAccount ? Model.Enums.ControlAccountType.NonTrade : null });
            // A balance sheet account is of its group's category (an asset without one); a built-in account of its control
            // account's group (income or expenses too).
            ChartOfAccountsCategory Category(Guid? group, ChartOfAccountsCategory category) => new[] { ChartOfAccountsCategory.Assets, ChartOfAccountsCategory.Liabilities, ChartOfAccountsCategory.Equity, ChartOfAccountsCategory.Income, ChartOfAccountsCategory.Expenses }
                .Where(x => Group(x) == group).DefaultIfEmpty(category).First();
            accounts.AddRange(all.OfType<BalanceSheetAccount>().Select(x => new GeneralLedgerAccount { Key = x.Key, Name = x.Name, Category = Category(x.Group, ChartOfAccountsCategory.Assets), ControlAccountType = x.ControlAccount ? x.ControlAccountType : null }));
            // A profit and loss account is income while its balance is a credit, an expense while a debit.
            accounts.AddRange(all.OfType<ProfitAndLossStatementAccount>().Select(x => new GeneralLedgerAccount { Key = x.Key, Name = x.Name, Category = balances.TryGetValue(x.Key, out var b) && b > 0 ? ChartOfAccountsCategory.Expenses : ChartOfAccountsCategory.Income }));
            // A built-in account renamed on its control account form goes by its new name, under the group given there.
            var controls = ControlAccounts(all);
            foreach (var a in accounts)
            {
                a.Balance = balances.TryGetValue(a.Key, out var b) ? b : 0m;
                if (controls.TryGetValue(a.Key, out var control))
                    (a.Name, a.Category) = (control.Name ?? a.Name, Category(control.Group, a.Category));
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
            return invoice.GetTransactions(context).Select(x =>
            {
                context.PopulateAccountAmount(x);
                context.PopulateBaseAmount(x);
                return GeneralLedger.Project(x);
            });
        }

        /// <summary>The postings one currency revaluation makes, over the business's objects (each naming the currency whose
        /// realized gain it books).</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetGeneralLedgerTransactions(this CurrencyRevaluation revaluation, Database database)
        {
            var context = new Extensions.GeneralLedgerContext(database);
            var all = GeneralLedger.Objects(database);
            return revaluation.GetTransactions(context).Select(x =>
            {
                context.PopulateAccountAmount(x);
                context.PopulateBaseAmount(x);
                return GeneralLedger.Name(GeneralLedger.Project(x), all, new Dictionary<Guid, GeneralLedgerAccount>());
            });
        }
    }
}

namespace Manager.Model
{
    using Query.GeneralLedger;

    /// <summary>The quantities purchase orders and goods receipts move (no amounts: nothing is owed until invoiced).</summary>
    public static class QuantityPostings
    {
        /// <summary>The quantities a purchase order has on order from its supplier: a posting for each line of an inventory
        /// item (no amount: nothing is owed until invoiced).</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetGeneralLedgerTransactions(this PurchaseOrder order, Database database) =>
            Quantities(order, order.Date, order.Supplier, database, (order.Lines ?? new TransactionLine[0]).Where(x => x != null).Select(x => (x.Item, x.Description, x.Qty ?? 1)), 1);

        /// <summary>The quantities a goods receipt receives: a posting for each line of an inventory item, taken off what is
        /// on order (negative).</summary>
        public static IEnumerable<GeneralLedgerTransaction> GetGeneralLedgerTransactions(this GoodsReceipt receipt, Database database) =>
            Quantities(receipt, receipt.Date, receipt.Supplier, database, (receipt.Lines ?? new GoodsReceipt.Line[0]).Where(x => x != null).Select(x => (x.Item, x.Description, x.Qty ?? 1)), -1);

        static IEnumerable<GeneralLedgerTransaction> Quantities(Model.Object o, DateTime date, Guid? supplier, Database database, IEnumerable<(Guid? Item, string Description, decimal Qty)> lines, int sign)
        {
            var items = database.OfType<InventoryItem>().ToDictionary(x => x.Key);
            var s = database.SingleOrDefault<Supplier>(supplier);
            var order = o as PurchaseOrder ?? database.SingleOrDefault<PurchaseOrder>((o as GoodsReceipt)?.PurchaseOrder);
            return lines.Where(x => x.Item != null && items.ContainsKey(x.Item.Value)).Select(x => new GeneralLedgerTransaction
            {
                Source = o.Key, Transaction = o, Date = date, Description = x.Description, InventoryItem = items[x.Item.Value], Item = x.Item, Qty = sign * x.Qty, Supplier = s,
                PurchaseOrderAsTransaction = order, PurchaseOrder = order?.Key, GoodsReceipt = o as GoodsReceipt,
            });
        }

    }
}
