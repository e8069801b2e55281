using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;

namespace Manager.Extensions
{
    /// <summary>What the general ledger reads besides the postings: the business's accounts, contacts, invoices, items
    /// and assets by key, its own tax codes (the server's ledger gives the active ones, ManagerServer.Extensions.TaxCodes), start date, base currency, and the currencies its bank and cash accounts are
    /// kept in (a world currency the business keeps as a foreign currency), with the rates in force at a date.</summary>
    public class GeneralLedgerContext
    {
        readonly Query.GeneralLedgerContext rates;
        readonly Dictionary<Guid, Model.Object> objects;

        readonly Dictionary<Guid, TaxCode> taxCodes;
        /// <summary>The rates single transactions are converted at into the currency of an account they post to.</summary>
        readonly Dictionary<(Guid Transaction, Guid Account), decimal> transactionRates;
        public Dictionary<Guid, BankAccount> BankAccounts;
        public Dictionary<Guid, CashAccount> CashAccounts;
        public Dictionary<Guid, ExpenseClaimsPayer> ExpenseClaimsPayers;
        public Dictionary<Guid, SalesInvoice> SalesInvoices;
        public Dictionary<Guid, PurchaseInvoice> PurchaseInvoices;
        public Dictionary<Guid, InventoryItem> InventoryItems;
        public Dictionary<Guid, Customer> Customers;
        public Dictionary<Guid, Supplier> Suppliers;
        public Dictionary<Guid, FixedAsset> FixedAssets;
        public Dictionary<Guid, Employee> Employees;
        /// <summary>The members.</summary>
        public Dictionary<Guid, CapitalAccount> CapitalAccounts;
        /// <summary>The sub-accounts every member has; a member's opening balance, entered on the member, stands on the
        /// member itself as its sub-account.</summary>
        public Dictionary<Guid, CapitalSubaccount> CapitalSubaccounts;
        public DateTime? StartDate;
        public Guid? BaseCurrency;
        /// <summary>The foreign currency (the business's ForeignCurrency key) each bank or cash account in one is kept in
        /// (none without a base currency).</summary>
        public Dictionary<Guid, Guid> ForeignCurrencyAccounts;
        /// <summary>The decimals amounts are rounded to: the base currency's (2 without one).</summary>
        public int NumberDecimalDigits;

        public GeneralLedgerContext(IEnumerable<Model.Object> records)
        {
            var all = records.ToArray();
            Dictionary<Guid, T> ByKey<T>() where T : Model.Object => all.OfType<T>().GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First());
            rates = Query.GeneralLedgerContext.GetGeneralLedgerContext(all);
            objects = all.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First());
            taxCodes = ByKey<TaxCode>();
            transactionRates = all.OfType<TransactionExchangeRate>().GroupBy(x => (x.Transaction, x.Account)).ToDictionary(x => x.Key, x => x.Last().ExchangeRate);
            BankAccounts = ByKey<BankAccount>();
            CashAccounts = ByKey<CashAccount>();
            ExpenseClaimsPayers = ByKey<ExpenseClaimsPayer>();
            SalesInvoices = ByKey<SalesInvoice>();
            PurchaseInvoices = ByKey<PurchaseInvoice>();
            InventoryItems = ByKey<InventoryItem>();
            Customers = ByKey<Customer>();
            Suppliers = ByKey<Supplier>();
            FixedAssets = ByKey<FixedAsset>();
            Employees = ByKey<Employee>();
            CapitalAccounts = ByKey<CapitalAccount>();
            CapitalSubaccounts = ByKey<CapitalSubaccount>();
            foreach (var member in CapitalAccounts.Values.Where(x => !CapitalSubaccounts.ContainsKey(x.Key)))
                CapitalSubaccounts[member.Key] = new CapitalSubaccount { Key = member.Key, Name = member.Name };
            StartDate = all.OfType<Model.StartDate>().FirstOrDefault(x => x.Key == Serialization.StartDate)?.Date;
            BaseCurrency = all.OfType<Model.BaseCurrency>().FirstOrDefault(x => x.Key == Serialization.BaseCurrency)?.Currency;
            NumberDecimalDigits = (BaseCurrency == null ? null : Model.Master.Currencies.All.FirstOrDefault(x => x.Key == BaseCurrency))?.DecimalPlaces ?? 2;
            var foreign = all.OfType<ForeignCurrency>().ToArray();
            Guid? Foreign(Guid? currency) => currency == null || currency == BaseCurrency ? null
                : foreign.FirstOrDefault(x => x.Key == currency || x.Code != null && x.Code == Model.Master.Currencies.All.FirstOrDefault(c => c.Key == currency)?.Code)?.Key;
            ForeignCurrencyAccounts = BaseCurrency == null ? new Dictionary<Guid, Guid>()
                : BankAccounts.Values.Select(x => (x.Key, Currency: Foreign(x.Currency))).Concat(CashAccounts.Values.Select(x => (x.Key, Currency: Foreign(x.Currency))))
                    .Where(x => x.Currency != null).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First().Currency.Value);
        }

        /// <summary>The object of the business under a key when it is a T (the items a payslip's lines name, …).</summary>
        public T Get<T>(Guid? key) where T : Model.Object => key != null && objects.TryGetValue(key.Value, out var o) ? o as T : null;

        /// <summary>The date starting balances are posted on: the start date (none: before every transaction).</summary>
        public DateTime OpeningDate => StartDate ?? DateTime.MinValue;

        public decimal Round(decimal amount) => Math.Round(amount, NumberDecimalDigits, MidpointRounding.AwayFromZero);

        /// <summary>The currency a transaction moving these bank or cash accounts is made in: theirs when they share one
        /// (the base currency for accounts in none), else none (a transfer between currencies holds one amount: it stays
        /// as entered).</summary>
        public Guid? GetTransactionCurrency(params Guid?[] accounts)
        {
            var currencies = accounts.Where(x => x != null).Select(x => ForeignCurrencyAccounts.TryGetValue(x.Value, out var c) ? c : BaseCurrency).Distinct().ToArray();
            return currencies.Length == 1 ? currencies[0] : currencies.Length == 0 ? BaseCurrency : null;
        }

        /// <summary>A line's amount with the tax of its tax code added, unless its amounts include tax.</summary>
        public virtual decimal GetGrossAmount(TransactionLine line, decimal amount, bool amountsIncludeTax) =>
            !amountsIncludeTax && line.TaxCode != null && taxCodes.TryGetValue(line.TaxCode.Value, out var taxCode)
                ? amount + taxCode.CalculateTaxAmounts(amount, NumberDecimalDigits, false).Sum(x => x.Amount) : amount;

        decimal? Rate(Guid? currency, DateTime date) =>
            currency == null || currency == BaseCurrency ? null : rates.GetExchangeRate(currency.Value, date) is decimal r && r > 0 ? r : null;

        decimal ToBase(decimal amount, Guid? currency, DateTime date) => Rate(currency, date) is decimal rate ? Round(amount / rate) : amount;

        /// <summary>The currency of the posting's sub-ledger: a foreign currency bank or cash account's, else the base
        /// currency.</summary>
        Guid? GetAccountCurrency(Transaction transaction)
        {
            var reference = transaction.Account == ChartOfAccounts.CashAtBank ? transaction.BankAccount
                : transaction.Account == ChartOfAccounts.CashOnHand ? transaction.CashAccount : null;
            return reference != null && ForeignCurrencyAccounts.TryGetValue(reference.Value, out var currency) ? currency : BaseCurrency;
        }

        /// <summary>Sets the posting's amount in its account's currency (the one the posting names, else its sub-ledger's): the
        /// transaction's amount where the two currencies are one (or either is not known), none for a currency revaluation
        /// (it changes base amounts only), at the rate the transaction sets for the account where it sets one, else converted
        /// through the base currency at the rates of its date.</summary>
        public Transaction PopulateAccountAmount(Transaction transaction)
        {
            transaction.AccountCurrency ??= GetAccountCurrency(transaction);
            transaction.AccountAmount = transaction.AccountCurrency == transaction.TransactionCurrency || transaction.TransactionCurrency == null || transaction.AccountCurrency == null
                ? transaction.TransactionAmount
                : transaction.Type == TransactionType.CurrencyRevaluation ? 0
                : transaction.Key is Guid key && transactionRates.TryGetValue((key, transaction.Account), out var own) ? Round(transaction.TransactionAmount * own)
                : Rate(transaction.AccountCurrency, transaction.Date) is decimal rate
                    ? Round(ToBase(transaction.TransactionAmount, transaction.TransactionCurrency, transaction.Date) * rate)
                    : ToBase(transaction.TransactionAmount, transaction.TransactionCurrency, transaction.Date);
            return transaction;
        }

        /// <summary>Sets the posting's base amount and that of the tax split off it: its transaction amounts at the rate of
        /// its date (none: as they are).</summary>
        public void PopulateBaseAmount(Transaction transaction)
        {
            transaction.BaseAmount = ToBase(transaction.TransactionAmount, transaction.TransactionCurrency, transaction.Date);
            transaction.BaseTaxAmount = (transaction.TransactionTaxAmounts ?? new decimal[0]).Sum(x => ToBase(x, transaction.TransactionCurrency, transaction.Date));
        }
    }
}
