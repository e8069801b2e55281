using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;

namespace Manager.Query
{
    /// <summary>The cash receipts and payments of the business, with the cash account each moves.</summary>
    public static class CashTransactions
    {
        public enum ItemType
        {
            CashReceipt,
            CashPayment,
        }

        public sealed class Item : AccountTransactionItem<ItemType>
        {
        }

        public static Item[] GetCashTransactions(ObjectStore objects, Guid fileId)
        {
            var all = objects.Get(fileId).ToArray();
            var accounts = all.OfType<CashAccount>().ToDictionary(x => x.Key);
            return all.OfType<CashTransaction>().Select(x => new Item
            {
                Transaction = x.Key, Type = x is CashReceipt ? ItemType.CashReceipt : ItemType.CashPayment, Date = x.Date, Reference = x.Reference, Description = x.Description,
                Contact = (x as CashReceipt)?.Payer ?? (x as CashPayment)?.Payee, Account = x.CashAccount,
                AccountName = x.CashAccount != null && accounts.TryGetValue(x.CashAccount.Value, out var a) ? a.Name : null,
                Currency = x.CashAccount != null && accounts.TryGetValue(x.CashAccount.Value, out var c) ? c.Currency : null,
                Amount = (x is CashReceipt ? 1m : -1m) * (x.Lines ?? new TransactionLine[0]).Sum(GeneralLedger.GeneralLedger.LineTotal),
                CustomFields = x.CustomFields,
            }).ToArray();
        }
    }
}
