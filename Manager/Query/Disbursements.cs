using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;

namespace Manager.Query
{
    /// <summary>The costs the business paid for its customers: the stored transactions' lines posted to disbursements
    /// recoverable, each with the customer it is recharged to and whether it is invoiced or written off.</summary>
    public static class Disbursements
    {
        public enum TransactionType
        {
            PurchaseInvoice,
            Receipt,
            Payment,
            ExpenseClaim,
            JournalEntry,
        }

        public enum ItemStatus
        {
            Uninvoiced,
            WrittenOff,
            Invoiced,
        }

        public sealed class Item
        {
            public Guid TransactionKey;
            public Guid LineKey;
            public TransactionType TransactionType;
            public DateTime Date;
            public Guid? CustomerKey;
            public string CustomerName;
            public string Description;
            public decimal Amount;
            public Guid? Currency;
            public ItemStatus Status;
        }

        public static IEnumerable<Item> GetDisbursements(ObjectStore objects, Guid fileId)
        {
            var all = objects.Get(fileId).ToArray();
            var customers = all.OfType<Customer>().ToDictionary(x => x.Key);
            // The receipts' and payments' lines are of the bank receipts and payments the receipt and payment forms enter, and of the cash ones.
            var lines = all.OfType<PurchaseInvoice>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.PurchaseInvoice, x.IssueDate, x.Description, x.Currency, l, GeneralLedger.GeneralLedger.LineTotal(l))))
                .Concat(all.OfType<BankReceipt>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.Receipt, x.Date, x.Description, (Guid?)null, l, -l.Amount))))
                .Concat(all.OfType<BankPayment>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.Payment, x.Date, x.Description, (Guid?)null, l, l.Amount))))
                .Concat(all.OfType<CashTransaction>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, x is CashReceipt ? TransactionType.Receipt : TransactionType.Payment, x.Date, x.Description, (Guid?)null, l, (x is CashReceipt ? -1 : 1) * GeneralLedger.GeneralLedger.LineTotal(l)))))
                .Concat(all.OfType<ExpenseClaim>().SelectMany(x => (x.Lines ?? new TransactionLine[0]).Select(l => (x.Key, TransactionType.ExpenseClaim, x.Date, x.Description, (Guid?)null, l, GeneralLedger.GeneralLedger.LineTotal(l)))));
            return lines.Where(x => x.l.Account == ChartOfAccounts.DisbursementsRecoverable && x.l.Disbursement != null).Select(x => new Item
            {
                TransactionKey = x.Key, LineKey = x.l.Disbursement.Value, TransactionType = x.Item2, Date = x.Item3, Description = x.l.Description ?? x.Item4, Currency = x.Item5, Amount = x.Item7,
                CustomerKey = x.l.Customer, CustomerName = x.l.Customer != null && customers.TryGetValue(x.l.Customer.Value, out var c) ? c.Name : null,
                Status = (ItemStatus)x.l.DisbursementStatus,
            });
        }
    }

    /// <summary>The time spent for customers (the stored billable time entries), with whether it is invoiced.</summary>
    public static class BillableTime
    {
        public enum ItemStatus
        {
            Uninvoiced,
            Invoiced,
        }

        public sealed class Item
        {
            public Guid Key;
            public DateTime Date;
            public Guid? CustomerKey;
            public string Description;
            public string Category;
            public string StaffMember;
            public decimal Amount;
            public Guid? Currency;
            public ItemStatus Status;
        }

        public static IEnumerable<Item> GetBillableTime(ObjectStore objects, Guid fileId) =>
            objects.Get(fileId).OfType<BillableTimeEntry>().Select(x => new Item { Key = x.Key, Date = x.Date, CustomerKey = x.Customer, Description = x.Description, Amount = x.GetAmount(), Status = (ItemStatus)x.Status });
    }
}
