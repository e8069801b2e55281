using System;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query.GeneralLedger;

namespace Manager.Query
{
    /// <summary>What a report's drill-down (TransactionViewer) shows of a posting, the queries' (Transaction) or the
    /// general ledger's (Manager.Extensions.Transaction): its date, description and base amount.</summary>
    public abstract class Posting
    {
        public DateTime Date;
        public string Description;
        public decimal BaseAmount;
    }

    /// <summary>One posting as the reports read it: its amount in the base currency, and whether it moved
    /// cash (a receipt or payment) or opened the books (a starting balance).</summary>
    public sealed class Transaction : Posting
    {
        public Guid Source;
        /// <summary>The transaction the posting belongs to (its Source).</summary>
        public Guid? Key => Source;
        public Extensions.TransactionType TransactionType;
        /// <summary>The kind of posting as the statements name it.</summary>
        public TransactionType? Type;
        /// <summary>The sales or purchase invoice the posting is of or settles.</summary>
        public Guid? Invoice;
        public string Reference;
        /// <summary>The posting's amount in the account's own currency.</summary>
        public decimal AccountAmount;
        /// <summary>A posting moving money within one account (none are made yet).</summary>
        public bool IntraAccountTransaction;
        public Guid Account;
        public Guid? Subaccount;
        public Guid? TrackingCode;
        /// <summary>The type of the object the posting comes from (the page that edits it goes by it).</summary>
        public Type SourceType;
        /// <summary>The customer, supplier, payer or payee the transaction names.</summary>
        public string Contact;
        /// <summary>The tax code of the posting's line (none on the tax payable split off it).</summary>
        public Guid? Tax;
        /// <summary>The tax split off the line, in the base currency.</summary>
        public decimal BaseTaxAmount;
        public bool IsTaxTransaction;
        /// <summary>On an inventory posting: the quantity of the item moved.</summary>
        public decimal? Qty;
        public bool IsCashTransaction;
        public bool IsOpeningBalance;
        /// <summary>On a capital accounts posting: the member and the member's sub-account.</summary>
        public Guid? Member;
        public Guid? MemberAccount;
        /// <summary>On a disbursement's posting to disbursements recoverable: its key, status and the customer it is recharged to.</summary>
        public Guid? Disbursement;
        public DisbursementStatus DisbursementStatus;
        public Guid? Customer;
        /// <summary>The inventory location (a customer's or supplier's, where goods are held by them) the transaction names.</summary>
        public Guid? InventoryLocation;
        /// <summary>On a posting to unbilled billable time (work in progress): the customer the time is billable to.</summary>
        public Guid? BillableTimeCustomer;

        /// <summary>A posting under the finest account it is made to (its sub-account, where it names one).</summary>
        internal static Transaction From(GeneralLedger.GeneralLedgerTransaction x) => new Transaction
        {
            Source = x.Source,
            TransactionType = x.TransactionType,
            Date = x.Date,
            Account = x.Subaccount ?? x.Account,
            Subaccount = x.Subaccount,
            Description = x.Description,
            BaseAmount = x.BaseAmount,
            AccountAmount = x.AccountAmount,
            TrackingCode = x.TrackingCode,
            Tax = x.Tax,
            BaseTaxAmount = x.BaseTaxAmount,
            IsTaxTransaction = x.IsTaxTransaction,
            Qty = x.Qty,
            Invoice = x.Invoice,
            Reference = x.Reference,
            Contact = x.Contact,
            IsCashTransaction = x.IsCashTransaction,
            IsOpeningBalance = x.IsOpeningBalance,
            Member = x.Account == GeneralLedger.GeneralLedger.CapitalAccounts ? x.Subaccount : null,
            MemberAccount = x.MemberAccount,
            Disbursement = x.Disbursement,
            DisbursementStatus = x.DisbursementStatus,
            Customer = x.Customer,
            BillableTimeCustomer = x.Account == ChartOfAccounts.BillableTimeUnbilled ? x.Customer : null,
        };
    }

    /// <summary>The ledger's accounts by key and name (GeneralLedgerAccounts2's).</summary>
    public static class GeneralLedgerAccounts
    {
        public static GeneralLedgerAccount[] GetAllGeneralLedgerAccounts(ObjectStore objects, Guid fileId) => GeneralLedgerAccounts2.GetAccounts(objects, fileId);
    }

    /// <summary>The ledger's accounts, each with the postings made to it.</summary>
    public static class GeneralLedgerAccounts2
    {
        public sealed class Account
        {
            public Guid Key;
            public string Name;
            public string Code;
            public string NameWithCode => string.IsNullOrWhiteSpace(Code) ? Name : Code + " - " + Name;
            public ControlAccountType? ControlAccountType;
            public Transaction[] Transactions;
        }

        /// <summary>The ledger's accounts (key and name), with the inventory accounts items post to.</summary>
        public static GeneralLedgerAccount[] GetAccounts(ObjectStore objects, Guid fileId) =>
            GeneralLedger.GeneralLedger.GetAccounts(objects, fileId).Concat(new[]
            {
                new GeneralLedgerAccount { Key = ChartOfAccounts.InventoryOnHand, Name = "Inventory on hand", ControlAccountType = ControlAccountType.Inventory },
                new GeneralLedgerAccount { Key = ChartOfAccounts.InventorySales, Name = "Inventory sales" },
            }).DistinctBy(x => x.Key).ToArray();

        /// <summary>The accounts with postings, each posting under the finest account it is made to (a control account's
        /// sub-account: the bank account, the customer), on the basis asked for (the general ledger's cash basis: the
        /// invoices' postings left out, what is received or paid on them spread over their lines' accounts).</summary>
        public static Account[] GetAccountsWithTransactions(ObjectStore objects, Guid fileId, AccountingBasis basis)
        {
            var all = objects.Get(fileId).ToArray();
            var codes = all.OfType<BalanceSheetAccount>().Select(x => (x.Key, x.Code)).Concat(all.OfType<ProfitAndLossStatementAccount>().Select(x => (x.Key, x.Code))).ToDictionary(x => x.Key, x => x.Code);
            var sources = all.ToDictionary(x => x.Key);
            string Name(Guid? key) => key != null && sources.TryGetValue(key.Value, out var o) ? o.ToString() : null;
            (string, string) Describe(Guid source) => sources.TryGetValue(source, out var o) ? o switch
            {
                SalesInvoice i => (i.Reference, Name(i.To)),
                PurchaseInvoice i => (i.Reference, Name(i.From)),
                BankReceipt r => (r.Reference, r.Payer ?? Name(r.Customer)),
                BankPayment p => (p.Reference, p.Payee ?? Name(p.Supplier)),
                CashReceipt r => (r.Reference, r.Payer),
                CashPayment p => (p.Reference, p.Payee),
                JournalEntry j => (j.Reference, null),
                ExpenseClaim c => (c.Reference, Name(c.Payer)),
                InterAccountTransfer t => (t.Reference, null),
                _ => (null, null),
            } : (null, null);
            var transactions = GeneralLedger.GeneralLedger.GetTransactions(objects, fileId, basis).Select(x => (x.Account, Transaction: Transaction.From(x))).ToLookup(x => x.Account, x => x.Transaction);
            foreach (var t in transactions.SelectMany(x => x))
            {
                var (reference, contact) = Describe(t.Source);
                (t.Reference, t.Contact) = (t.Reference ?? reference, t.Contact ?? contact);
                t.SourceType = sources.TryGetValue(t.Source, out var o) ? o.GetType() : null;
                t.Type ??= Enum.TryParse<TransactionType>(t.TransactionType.ToString(), out var type) ? type : null;
            }
            return GeneralLedger.GeneralLedger.GetAccounts(objects, fileId).Where(x => transactions.Contains(x.Key)).Select(x => new Account
            {
                Key = x.Key,
                Name = x.Name,
                Code = codes.TryGetValue(x.Key, out var code) ? code : null,
                ControlAccountType = x.ControlAccountType,
                Transactions = transactions[x.Key].ToArray(),
            }).ToArray();
        }
    }
}
