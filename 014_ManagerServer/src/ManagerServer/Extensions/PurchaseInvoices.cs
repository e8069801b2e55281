/*
 * Builds the purchase invoice list for a file. It loads the file's entity objects and can narrow
 * the invoices to one supplier. Each invoice's total and balance come from accrual-basis general
 * ledger transactions posted to supplier accounts. Rows carry supplier display names and
 * currencies, and rows with a non-zero balance are listed first. When all suppliers are listed and
 * an Obsolete34 marker object has Fixed false, invoices with negative balances have their links
 * from payment, receipt, journal, debit note and expense claim documents cleared and saved, and
 * the method then calls itself again.
 */
namespace ManagerServer.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ManagerServer;
    using Manager.Model;
    using Manager.Model.Enums;
    using Manager.Query;

    public static class PurchaseInvoices
    {
        /// <summary>
        /// A null supplier returns every purchase invoice; otherwise only invoices whose From
        /// equals that key are returned. Only the null case can write changes to the file.
        /// </summary>
        public static Item[] GetPurchaseInvoices(this HttpHandler httpHandler, Guid? supplier)
        {
            var entityObjects = httpHandler.GetEntityObjects();

            var purchaseInvoices = entityObjects
                .OfType<Manager.Model.PurchaseInvoice>()
                .ToArray();

            if (supplier != null)
                purchaseInvoices = purchaseInvoices
                    .Where(x => x.From == supplier)
                    .ToArray();

            // This order only governs how items are built; the items are sorted again after
            // projection.
            purchaseInvoices = purchaseInvoices
                .OrderByDescending(x => x.IssueDate)
                .ToArray();

            // The display name is "Code - Name" when Code has non-whitespace text, else just Name,
            // so Code "S01" with Name "Stationery" gives "S01 - Stationery". ToDictionary throws
            // if two suppliers share a Key.
            var suppliers = entityObjects
                .OfType<Manager.Model.Supplier>()
                .ToDictionary(x => x.Key, x => (string.IsNullOrWhiteSpace(x.Code) ? "" : (x.Code + " - ")) + x.Name);

            var supplierCurrencies = entityObjects
                .OfType<Manager.Model.Supplier>()
                .ToDictionary(x => x.Key, x => x.Currency);

            var purchaseInvoiceKeys = new HashSet<Guid>(purchaseInvoices.Select(x => x.Key));

            // Keeps transactions posted to an account whose key is a supplier key and linked to a
            // listed invoice, so the totals and balances below are built from the same set.
            var fileTransactions = GeneralLedgerTransactions
                .GetAllGeneralLedgerTransactions(httpHandler.Objects, httpHandler.FileID.Value, AccountingBasis.Accrual)
                .Where(x => suppliers.ContainsKey(x.Account) && x.Invoice != null && purchaseInvoiceKeys.Contains(x.Invoice.Value))
                .ToArray();

            // The total counts only PurchaseInvoice-type transactions; its sign is flipped when
            // the Item is built.
            var purchaseInvoiceAmounts = fileTransactions
                .Where(x => x.Type == TransactionType.PurchaseInvoice)
                .GroupBy(x => x.Invoice.Value)
                .Select(x => new { Key = x.Key, Amount = x.Sum(y => y.AccountAmount) })
                .ToDictionary(x => x.Key);

            // The balance nets every linked transaction type and flips the sign. Invoice entries
            // summing -100 and a payment of +60 give -40, so the balance is 40 and TotalAmount is
            // 100.
            var purchaseInvoiceBalances = fileTransactions
                .GroupBy(x => x.Invoice.Value)
                .Select(x => new { Key = x.Key, Balance = x.Sum(y => y.AccountAmount) * -1 })
                .ToDictionary(x => x.Key);

            // A row takes the supplier's currency only when a base currency exists and the
            // supplier is known; otherwise it takes the base currency, which may be null.
            var baseCurrency = httpHandler.GetBaseCurrencyGuid();

            // SupplierID and SupplierName are set only when From matches a known supplier. DueDate
            // falls back to IssueDate, and invoices without ledger entries get zero amounts.
            // Sorting puts non-zero balances first, then the newest issue date, then the reference
            // left-padded with zeros to 10 characters. With that padding "9" becomes "0000000009"
            // and sorts below "0000000010".
            var items = purchaseInvoices.Select(x => new Item()
            {
                Key = x.Key,
                Description = x.Description,
                CustomFields = x.CustomFields,
                PurchaseOrderNumber = x.PurchaseOrderNumber,
                SupplierID = x.From != null && suppliers.ContainsKey(x.From.Value) ? x.From : null,
                SupplierName = x.From != null && suppliers.ContainsKey(x.From.Value) ? suppliers[x.From.Value] : null,
                Currency = baseCurrency != null && x.From != null && supplierCurrencies.ContainsKey(x.From.Value) ? supplierCurrencies[x.From.Value] : baseCurrency,
                Reference = x.Reference,
                IssueDate = x.IssueDate,
                DueDate = x.DueDate != null ? x.DueDate.Value : x.IssueDate,
                BalanceDue = purchaseInvoiceBalances.ContainsKey(x.Key) ? purchaseInvoiceBalances[x.Key].Balance : 0,
                TotalAmount = purchaseInvoiceAmounts.ContainsKey(x.Key) ? purchaseInvoiceAmounts[x.Key].Amount * -1 : 0
            })
                .OrderByDescending(x => x.BalanceDue != 0)
                .ThenByDescending(x => x.IssueDate)
                .ThenByDescending(x => (x.Reference ?? "").PadLeft(10, '0'))
                .ToArray();

            // Only the unfiltered call checks for the marker, so balances are judged with every
            // invoice in view.
            if (supplier == null)
            {
                // If several markers exist, only the first is used.
                var fix = entityObjects.OfType<Manager.Model.Obsolete.Obsolete34.PurchaseInvoiceOverpaymentFix>().FirstOrDefault();

                if (fix != null && !fix.Fixed)
                {
                    // Collects each edited document so all of them are saved in one PutMany call.
                    var changed = new List<Manager.Model.Object>();

                    // A negative balance means the linked amounts outweigh the invoice. For each
                    // such row, every filtered transaction tied to that invoice is visited.
                    foreach (var e in items.Where(x => x.BalanceDue < 0))
                        foreach (var d in fileTransactions.Where(x => x.Invoice.Value == e.Key))
                        {
                            // Each branch looks up the document whose Key equals the transaction's
                            // Key. SingleOrDefault throws if more than one matches. Lines pointing
                            // at this invoice keep the old value in Obsolete_Invoice and have
                            // Invoice cleared.
                            if (d.Type == TransactionType.BankPayment)
                            {
                                var f = entityObjects.OfType<Manager.Model.BankPayment>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    foreach (var g in f.Lines.Where(x => x.Invoice == e.Key))
                                    {
                                        g.Obsolete_Invoice = g.Invoice;
                                        g.Invoice = null;
                                    }

                                    changed.Add(f);
                                }
                            }
                            else if (d.Type == TransactionType.BankReceipt)
                            {
                                var f = entityObjects.OfType<Manager.Model.BankReceipt>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    foreach (var g in f.Lines.Where(x => x.Invoice == e.Key))
                                    {
                                        g.Obsolete_Invoice = g.Invoice;
                                        g.Invoice = null;
                                    }

                                    changed.Add(f);
                                }
                            }
                            else if (d.Type == TransactionType.CashPayment)
                            {
                                var f = entityObjects.OfType<Manager.Model.CashPayment>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    foreach (var g in f.Lines.Where(x => x.Invoice == e.Key))
                                    {
                                        g.Obsolete_Invoice = g.Invoice;
                                        g.Invoice = null;
                                    }

                                    changed.Add(f);
                                }
                            }
                            else if (d.Type == TransactionType.CashReceipt)
                            {
                                var f = entityObjects.OfType<Manager.Model.CashReceipt>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    foreach (var g in f.Lines.Where(x => x.Invoice == e.Key))
                                    {
                                        g.Obsolete_Invoice = g.Invoice;
                                        g.Invoice = null;
                                    }

                                    changed.Add(f);
                                }
                            }
                            else if (d.Type == TransactionType.JournalEntry)
                            {
                                var f = entityObjects.OfType<Manager.Model.JournalEntry>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    foreach (var g in f.Lines.Where(x => x.Invoice == e.Key))
                                    {
                                        g.Obsolete_Invoice = g.Invoice;
                                        g.Invoice = null;
                                    }

                                    changed.Add(f);
                                }
                            }
                            else if (d.Type == TransactionType.DebitNote)
                            {
                                // Debit notes hold the link in PurchaseInvoice, which is cleared
                                // without keeping the old value.
                                var f = entityObjects.OfType<Manager.Model.DebitNote>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    f.PurchaseInvoice = null;

                                    changed.Add(f);
                                }
                            }
                            else if (d.Type == TransactionType.ExpenseClaim)
                            {
                                var f = entityObjects.OfType<Manager.Model.ExpenseClaim>().SingleOrDefault(x => x.Key == d.Key);

                                if (f != null)
                                {
                                    foreach (var g in f.Lines.Where(x => x.Invoice == e.Key))
                                    {
                                        g.Obsolete_Invoice = g.Invoice;
                                        g.Invoice = null;
                                    }

                                    changed.Add(f);
                                }
                            }
                        }

                    // When edits were made, only the edited documents are saved and Fixed stays
                    // false, so the next call scans again. When a scan finds nothing to change,
                    // Fixed is set and the marker alone is saved.
                    if (changed.Any())
                        httpHandler.Objects.PutMany(httpHandler.FileID.Value, changed.ToArray());
                    else
                    {
                        fix.Fixed = true;
                        changed.Add(fix);
                        httpHandler.Objects.PutMany(httpHandler.FileID.Value, changed.ToArray());
                    }

                    // Returns the result of a recursive call instead of the items computed before
                    // the edits.
                    return httpHandler.GetPurchaseInvoices(supplier);
                }
            }

            return items;
        }

        /// <summary>
        /// One row per invoice. TotalAmount and BalanceDue carry the sign-flipped sums computed
        /// above.
        /// </summary>
        public sealed class Item
        {
            public Guid Key;
            public DateTime? IssueDate;
            public string Reference;
            public string PurchaseOrderNumber;
            public Guid? SupplierID;
            public string SupplierName;
            public Guid? Currency;
            public decimal TotalAmount;
            public decimal BalanceDue;
            public string Description;
            public DateTime? DueDate;
            public Dictionary<Guid, string> CustomFields;
        }
    }
}
