/*
 * Lists every purchase order in a file, newest first, with its supplier's display name and
 * currency. Each order's total is the sum of TransactionAmount over the transactions its lines
 * produce under the file's general ledger context, which also supplies the base currency.
 */
namespace ManagerServer.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Manager.Model;
    using Manager.Query;

    public static class PurchaseOrders
    {
        public static Item[] GetPurchaseOrders(this HttpHandler httpHandler)
        {
            var entityObjects = httpHandler.GetEntityObjects();

            // References are left-padded with zeros to 10 characters so numeric references
            // tie-break by value; "9" becomes "0000000009".
            var orders = entityObjects
                .OfType<Manager.Model.PurchaseOrder>()
                .OrderByDescending(x => x.Date)
                .ThenByDescending(x => (x.Reference ?? "").PadLeft(10, '0'))
                .ToArray();

            // Uses the same "Code - Name" display format as the purchase invoice list.
            var suppliers = entityObjects
                .OfType<Manager.Model.Supplier>()
                .ToDictionary(x => x.Key, x => (string.IsNullOrWhiteSpace(x.Code) ? "" : (x.Code + " - ")) + x.Name);

            var supplierCurrencies = entityObjects
                .OfType<Manager.Model.Supplier>()
                .ToDictionary(x => x.Key, x => x.Currency);

            var generalLedgerContext = GeneralLedgerContext.GetGeneralLedgerContext(httpHandler.Objects, httpHandler.FileID.Value);

            // SupplierID is copied even when the supplier is unknown, and SupplierName is then
            // null. Currency takes the supplier's value only when a base currency exists.
            var items = orders.Select(x => new Item()
            {
                Key = x.Key,
                Description = x.Description,
                CustomFields = x.CustomFields,
                SupplierID = x.Supplier,
                SupplierName = x.Supplier != null && suppliers.ContainsKey(x.Supplier.Value) ? suppliers[x.Supplier.Value] : null,
                Currency = generalLedgerContext.BaseCurrency != null && x.Supplier != null && supplierCurrencies.ContainsKey(x.Supplier.Value) ? supplierCurrencies[x.Supplier.Value] : generalLedgerContext.BaseCurrency,
                Reference = x.Reference,
                Date = x.Date,
                TotalAmount = x.GetLinesAsTransactions(generalLedgerContext).Sum(y => y.TransactionAmount),
            })
                .ToArray();

            return items;
        }

        public sealed class Item
        {
            public Guid Key;
            public DateTime? Date;
            public string Reference;
            public Guid? SupplierID;
            public string SupplierName;
            public string Description;
            public Guid? Currency;
            public decimal TotalAmount;
            public Dictionary<Guid, string> CustomFields;
        }
    }
}
