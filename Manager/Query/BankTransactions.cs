using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager.Model.Enums;

namespace Manager.Query
{
    /// <summary>A movement of a bank or cash account as its transactions list shows it.</summary>
    public class AccountTransactionItem<TType> where TType : struct, Enum
    {
        public Guid Transaction;
        public TType Type;
        public DateTime Date;
        public string Reference;
        public string Description;
        public string Contact;
        public Guid? Account;
        public string AccountName;
        public Guid? Currency;
        /// <summary>Money in positive, money out negative.</summary>
        public decimal Amount;
        public Dictionary<Guid, string> CustomFields;
    }

    /// <summary>Every movement of the business's bank accounts: starting balances, receipts, payments
    /// and both sides of inter-account transfers, with their clearing status.</summary>
    public static class BankTransactions
    {
        public enum ItemType
        {
            StartingBalance,
            BankReceipt,
            BankPayment,
            InterAccountTransfer,
            CashReceipt,
            CashPayment,
        }

        public sealed class Item : AccountTransactionItem<ItemType>
        {
            public BankClearStatus Status;
            public DateTime? ClearDate;
        }

        public static Item[] GetBankTransactions(ObjectStore objects, Guid fileId)
        {
            // A form's defaults (kept under its type's key) are no transaction, as the lists leave them out.
            var all = objects.Get(fileId).Where(x => x.Key != Serialization.GetGuidByType(x.GetType())).ToArray();
            var accounts = all.OfType<BankAccount>().ToDictionary(x => x.Key);
            var contacts = all.OfType<Customer>().Select(x => (x.Key, x.Name)).Concat(all.OfType<Supplier>().Select(x => (x.Key, x.Name))).ToDictionary(x => x.Key, x => x.Name);
            Item Make(Guid key, ItemType type, Guid? account, decimal amount) => new Item
            {
                Transaction = key,
                Type = type,
                Account = account,
                AccountName = account != null && accounts.TryGetValue(account.Value, out var a) ? a.Name : null,
                Currency = account != null && accounts.TryGetValue(account.Value, out var c) ? c.Currency : null,
                Amount = amount,
            };
            string Contact(Guid? key, string name) => name ?? (key != null && contacts.TryGetValue(key.Value, out var n) ? n : null);
            var items = new List<Item>();
            items.AddRange(accounts.Values.Where(x => x.StartingBalance != 0).Select(x => Make(x.Key, ItemType.StartingBalance, x.Key, x.StartingBalance)));
            foreach (var r in all.OfType<BankReceipt>())
            {
                var item = Make(r.Key, ItemType.BankReceipt, r.BankAccount, (r.Lines ?? new TransactionLine[0]).Sum(x => x.Amount));
                (item.Date, item.Reference, item.Description, item.Contact, item.Status, item.ClearDate, item.CustomFields) = (r.Date, r.Reference, r.Description, Contact(r.Customer, r.Payer), r.BankClearStatus, r.BankClearDate, r.CustomFields);
                items.Add(item);
            }
            foreach (var p in all.OfType<BankPayment>())
            {
                var item = Make(p.Key, ItemType.BankPayment, p.BankAccount, -(p.Lines ?? new TransactionLine[0]).Sum(x => x.Amount));
                (item.Date, item.Reference, item.Description, item.Contact, item.Status, item.ClearDate, item.CustomFields) = (p.Date, p.Reference, p.Description, Contact(p.Supplier, p.Payee), p.BankClearStatus, p.BankClearDate, p.CustomFields);
                items.Add(item);
            }
            // A cash account converted into a bank account (under its key) keeps its cash receipts and payments: cleared on
            // their dates, as they carry no clearing status.
            foreach (var t in all.OfType<CashTransaction>().Where(x => x.CashAccount != null && accounts.ContainsKey(x.CashAccount.Value)))
            {
                var sign = t is CashReceipt ? 1 : -1;
                var item = Make(t.Key, sign > 0 ? ItemType.CashReceipt : ItemType.CashPayment, t.CashAccount, sign * (t.Lines ?? new TransactionLine[0]).Where(x => x != null).Sum(GeneralLedger.GeneralLedger.LineTotal));
                (item.Date, item.Reference, item.Description, item.Contact, item.Status, item.ClearDate, item.CustomFields) = (t.Date, t.Reference, t.Description, (t as CashReceipt)?.Payer ?? (t as CashPayment)?.Payee, BankClearStatus.Cleared, t.Date, t.CustomFields);
                items.Add(item);
            }
            foreach (var t in all.OfType<InterAccountTransfer>())
                foreach (var (account, amount, status, clearDate) in new[] { (t.PaidFrom, -t.Amount, t.PaidFromClearStatus, t.PaidFromClearDate), (t.ReceivedIn, t.Amount, t.ReceivedInClearStatus, t.ReceivedInClearDate) })
                    if (account != null && accounts.ContainsKey(account.Value))
                    {
                        var item = Make(t.Key, ItemType.InterAccountTransfer, account, amount);
                        (item.Date, item.Reference, item.Description, item.Status, item.ClearDate) = (t.Date, t.Reference, t.Description, status, clearDate);
                        items.Add(item);
                    }
            return items.ToArray();
        }
    }
}
