/*
 * Lists a file's sales invoices, optionally for one customer, as flat Item rows. Each row's total
 * and balance come from cash-basis ledger postings to customer accounts, not from the invoice
 * lines. GetSalesInvoices joins invoices with customer names, currencies and those postings, then
 * sorts the rows for display. It passes each row to SetTerms with that invoice's own postings,
 * which works out the early payment discount and the next monthly late fee. On an unfiltered call,
 * while the stored SalesInvoiceOverpaymentFix record is not marked Fixed, it also detaches posting
 * sources from invoices with a negative balance, saves them and calls itself again.
 */
namespace ManagerServer.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Manager.Model;
    using Manager.Model.Enums;
    using Manager.Model.Obsolete.Obsolete34;
    using Manager.Query;

    public static class SalesInvoices
    {
        /// <summary>
        /// A null customer lists every invoice and is the only case that runs the detaching pass
        /// below. A value keeps only invoices whose To equals it.
        /// </summary>
        public static Item[] GetSalesInvoices(this HttpHandler httpHandler, Guid? customer)
        {
            var objects = httpHandler.GetEntityObjects();

            var salesInvoices = objects.OfType<SalesInvoice>().ToArray();

            if (customer != null)
            {
                // Invoices with no To drop out here, since a null To never equals a value.
                salesInvoices = salesInvoices.Where(x => x.To == customer.Value).ToArray();
            }

            // This is only an initial order, because the rows are sorted again after projection.
            // Stable sorting keeps it only among rows that tie there.
            salesInvoices = salesInvoices.OrderByDescending(x => x.IssueDate).ThenByDescending(x => x.Reference).ToArray();

            // The display name is "Code - Name" when Code has non-whitespace text, otherwise just
            // Name. ToDictionary throws if two customers share a Key.
            var customers = objects.OfType<Customer>().ToDictionary(x => x.Key, x => (!string.IsNullOrWhiteSpace(x.Code) ? (x.Code + " - ") : "") + x.Name);
            
            var customerCurrencies = objects.OfType<Customer>().ToDictionary(x => x.Key, x => x.Currency);

            // Customer keys double as account IDs here. Only postings to a customer account that
            // carry an invoice and a non-zero amount are kept, so zero lines never create
            // dictionary entries.
            var transactions = GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(httpHandler.Objects, httpHandler.FileID.Value, AccountingBasis.Cash)
                .Where(x => customers.ContainsKey(x.Account) && x.Invoice != null && x.AccountAmount != 0).ToArray();
            
            // The total sums only the SalesInvoice-type postings. For example, an invoice posting
            // of 1000 gives 1000 even after payments.
            var salesInvoiceAmounts = transactions.Where(x => x.Type == TransactionType.SalesInvoice)
                    .GroupBy(x => x.Invoice.Value)
                    .ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount));
            
            // The balance sums postings of every type for the invoice. An invoice of 1000 with a
            // receipt posting of -400 has a balance of 600, and a negative sum means more was
            // posted against it than charged.
            var salesInvoiceBalances = transactions.GroupBy(x => x.Invoice.Value)
                .Select(x => new { x.Key, Amount = x.Sum(y => y.AccountAmount) })
                .ToDictionary(x => x.Key, x => x.Amount);

            // Without a base currency every row's Currency stays null. Otherwise the row uses the
            // customer's currency when the customer is known, else the base currency.
            var baseCurrency = httpHandler.GetBaseCurrencyGuid();

            // Rows with no known customer come first, then negative balances, then positive ones,
            // then settled ones, each group newest first. References are left-padded with zeros to
            // ten characters, so "10" ("0000000010") sorts above "9" in descending order. Invoices
            // with no matching postings get a zero total and balance.
            var items = salesInvoices
                .Select(x => new Item
                {
                    Key = x.Key,
                    Description = x.InvoiceSummary,
                    CustomFields = x.CustomFields,
                    CustomerID = x.To.HasValue && customers.ContainsKey(x.To.Value) ? x.To.Value : null,
                    PurchaseOrderNumber = x.PurchaseOrderNumber,
                    CustomerName = x.To.HasValue && customers.ContainsKey(x.To.Value) ? customers[x.To.Value] : null,
                    Currency = baseCurrency != null ? x.To.HasValue && customerCurrencies.ContainsKey(x.To.Value) ? customerCurrencies[x.To.Value] : baseCurrency : null,
                    Reference = x.Reference,
                    IssueDate = x.IssueDate,
                    DueDate = x.GetDueDate(),
                    BalanceDue = salesInvoiceBalances.ContainsKey(x.Key) ? salesInvoiceBalances[x.Key] : 0,
                    TotalAmount = salesInvoiceAmounts.ContainsKey(x.Key) ? salesInvoiceAmounts[x.Key] : 0
                })
                .OrderBy(x => x.CustomerID != null)
                .ThenBy(x => x.BalanceDue >= 0)
                .ThenBy(x => x.BalanceDue == 0)
                .ThenByDescending(x => x.IssueDate)
                .ThenByDescending(x => (x.Reference ?? "").PadLeft(10, '0'))
                .ToArray();

            // What each invoice's terms give as at today: the discount still to credit, the next late payment fee.
            var terms = salesInvoices.GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.First());
            // Counts stored LatePaymentFee records per invoice. An invoice with none gets 0 from
            // GetValueOrDefault, so its first fee falls one month after the due date.
            var fees = objects.OfType<LatePaymentFee>().Where(x => x.SalesInvoice != null).GroupBy(x => x.SalesInvoice.Value).ToDictionary(x => x.Key, x => x.Count());
            // Discounts and fees are rounded to the base currency's decimal digits for every row,
            // whatever the row's own Currency.
            var decimals = Manager.Model.Master.Currencies.GetDecimalDigits(baseCurrency);
            // Each row gets only the postings on its own invoice, including the invoice posting
            // itself, so BalanceAt sees both the charge and what was paid against it.
            foreach (var item in items)
                SetTerms(item, terms[item.Key], transactions.Where(x => x.Invoice == item.Key).ToArray(), fees.GetValueOrDefault(item.Key), Manager.DateTimeWithTimeZone.Today, decimals);

            if (customer == null)
            {
                // Only the first SalesInvoiceOverpaymentFix record is consulted. With none, or
                // once Fixed is true, the pass is skipped.
                var salesInvoiceOverpaymentFix = objects.OfType<SalesInvoiceOverpaymentFix>().FirstOrDefault();

                if (salesInvoiceOverpaymentFix != null && !salesInvoiceOverpaymentFix.Fixed)
                {
                    var salesInvoiceOverpaymentFixObjects = new List<Manager.Model.Object>();

                    // Reads from the rows built above, so BalanceDue here is the sum of all
                    // postings on the invoice.
                    foreach (var e in items.Where(x => x.BalanceDue < 0))
                    {
                        // Each posting is traced back to its source object through the posting's
                        // Key and type. Other types, such as the invoice posting itself, are left
                        // alone.
                        foreach (var t in transactions.Where(x => x.Invoice.Value == e.Key))
                        {
                            switch (t.Type)
                            {
                                case TransactionType.BankReceipt:

                                    // SingleOrDefault throws if two receipts share the key, and a
                                    // missing receipt is skipped.
                                    var bankReceipt = objects.OfType<BankReceipt>().SingleOrDefault(x => x.Key == t.Key);

                                    if (bankReceipt != null)
                                    {
                                        foreach (var line in bankReceipt.Lines.Where(x => x.Invoice == e.Key))
                                        {
                                            // The old invoice key is copied to Obsolete_Invoice
                                            // before Invoice is cleared, so it is kept on the
                                            // line.
                                            line.Obsolete_Invoice = line.Invoice;
                                            line.Invoice = null;
                                        }

                                        // An object with several postings on the same invoice is
                                        // added once for each posting.
                                        salesInvoiceOverpaymentFixObjects.Add(bankReceipt);
                                    }

                                    break;

                                case TransactionType.BankPayment:

                                    var bankPayment = objects.OfType<BankPayment>().SingleOrDefault(x => x.Key == t.Key);

                                    if (bankPayment != null)
                                    {
                                        foreach (var line in bankPayment.Lines.Where(x => x.Invoice == e.Key))
                                        {
                                            line.Obsolete_Invoice = line.Invoice;
                                            line.Invoice = null;
                                        }

                                        salesInvoiceOverpaymentFixObjects.Add(bankPayment);
                                    }

                                    break;

                                case TransactionType.CashReceipt:

                                    var cashReceipt = objects.OfType<CashReceipt>().SingleOrDefault(x => x.Key == t.Key);

                                    if (cashReceipt != null)
                                    {
                                        foreach (var line in cashReceipt.Lines.Where(x => x.Invoice == e.Key))
                                        {
                                            line.Obsolete_Invoice = line.Invoice;
                                            line.Invoice = null;
                                        }

                                        salesInvoiceOverpaymentFixObjects.Add(cashReceipt);
                                    }

                                    break;

                                case TransactionType.CashPayment:

                                    var cashPayment = objects.OfType<CashPayment>().SingleOrDefault(x => x.Key == t.Key);

                                    if (cashPayment != null)
                                    {
                                        foreach (var line in cashPayment.Lines.Where(x => x.Invoice == e.Key))
                                        {
                                            line.Obsolete_Invoice = line.Invoice;
                                            line.Invoice = null;
                                        }

                                        salesInvoiceOverpaymentFixObjects.Add(cashPayment);
                                    }

                                    break;

                                case TransactionType.ExpenseClaim:

                                    var expenseClaim = objects.OfType<ExpenseClaim>().SingleOrDefault(x => x.Key == t.Key);

                                    if (expenseClaim != null)
                                    {
                                        foreach (var line in expenseClaim.Lines.Where(x => x.Invoice == e.Key))
                                        {
                                            line.Obsolete_Invoice = line.Invoice;
                                            line.Invoice = null;
                                        }

                                        salesInvoiceOverpaymentFixObjects.Add(expenseClaim);
                                    }

                                    break;

                                case TransactionType.JournalEntry:

                                    var journalEntry = objects.OfType<JournalEntry>().SingleOrDefault(x => x.Key == t.Key);

                                    if (journalEntry != null)
                                    {
                                        foreach (var line in journalEntry.Lines.Where(x => x.Invoice == e.Key))
                                        {
                                            line.Obsolete_Invoice = line.Invoice;
                                            line.Invoice = null;
                                        }

                                        salesInvoiceOverpaymentFixObjects.Add(journalEntry);
                                    }

                                    break;

                                case TransactionType.CreditNote:

                                    var creditNote = objects.OfType<CreditNote>().SingleOrDefault(x => x.Key == t.Key);

                                    if (creditNote != null)
                                    {
                                        // Credit notes link through their SalesInvoice field
                                        // rather than through lines, so the whole note is
                                        // detached.
                                        creditNote.SalesInvoice = null;

                                        salesInvoiceOverpaymentFixObjects.Add(creditNote);
                                    }

                                    break;

                            }
                        }
                    }

                    // Any detached object means another round is needed. Only a round that finds
                    // nothing marks the record Fixed and stores it, so later calls skip this
                    // block.
                    if (salesInvoiceOverpaymentFixObjects.Any())
                    {
                        httpHandler.Objects.PutMany(httpHandler.FileID.Value, salesInvoiceOverpaymentFixObjects.ToArray());
                    }
                    else
                    {
                        salesInvoiceOverpaymentFix.Fixed = true;

                        salesInvoiceOverpaymentFixObjects.Add(salesInvoiceOverpaymentFix);

                        httpHandler.Objects.PutMany(httpHandler.FileID.Value, salesInvoiceOverpaymentFixObjects.ToArray());
                    }
                    
                    // Starts again from the stored objects so the returned rows reflect what was
                    // just saved. Each round either saves more detached objects or marks the
                    // record Fixed.
                    return GetSalesInvoices(httpHandler, customer);
                }
            }

            // Reached by filtered calls and whenever the detaching pass is skipped.
            return items;
        }

        /// <summary>The early payment discount still to credit (the invoice paid but for it within its days) and, while more than
        /// that is due, the next late payment fee (a month overdue for each one charged, on what was due then).</summary>
        static void SetTerms(Item item, SalesInvoice invoice, Transaction[] postings, int feesCharged, DateTime today, int decimals)
        {
            // The balance on a date counts postings dated on or before it. For example, an invoice
            // of 1000 on 1 March and a receipt of -980 on 8 March give 20 on 10 March.
            decimal BalanceAt(DateTime date) => postings.Where(x => x.Date <= date).Sum(x => x.AccountAmount);
            // A null percentage yields 0. Results are rounded to the given digits with halves away
            // from zero, so 2% of 1000 gives 20, and 1.5% of 333.33 gives 4.99995, which becomes
            // 5.00 at 2 digits.
            decimal Percent(decimal amount, decimal? percentage) => Math.Round(amount * (percentage ?? 0) / 100, decimals, MidpointRounding.AwayFromZero);
            if (invoice.EarlyPaymentDiscount && item.BalanceDue > 0)
            {
                var discount = Percent(item.TotalAmount, invoice.EarlyPaymentDiscountPercentage);
                // The discount is earned when no more than the discount was still owed at the end
                // of the discount days, counted from IssueDate (null days means the issue date
                // itself). In the example, 10 days at 2% gives 20 ≤ 20, so the discount is 20,
                // capped at BalanceDue.
                if (BalanceAt(invoice.IssueDate.AddDays(invoice.EarlyPaymentDiscountDays ?? 0)) <= discount)
                    item.EarlyPaymentDiscount = Math.Min(discount, item.BalanceDue);
            }
            // Uses invoice.DueDate, not the GetDueDate value shown in the row. For example, due 15
            // January with one fee already charged gives 15 March, and a balance of 500 then at
            // 1.5% gives a fee of 7.50. If any condition fails, the three fee fields keep their
            // defaults.
            if (invoice.LatePaymentFees == LatePaymentFees.ChargeMonthly && item.BalanceDue > item.EarlyPaymentDiscount && invoice.DueDate is DateTime due && due.AddMonths(feesCharged + 1) is var date && date <= today && BalanceAt(date) is var balance && balance > 0)
                (item.LatePaymentFeeDate, item.LatePaymentFeeBalanceDue, item.LatePaymentFeeAmount) = (date, balance, Percent(balance, invoice.LatePaymentFeesPercentage));
        }

        /// <summary>
        /// One display row per sales invoice, filled by GetSalesInvoices and completed by SetTerms.
        /// </summary>
        public sealed class Item
        {
            public System.Guid Key;

            public System.DateTime? IssueDate;

            public string Reference;

            public System.Guid? CustomerID;

            public string CustomerName;

            public System.Guid? Currency;

            /// <summary>
            /// Sum of SalesInvoice-type postings only, or 0 when the invoice has none.
            /// </summary>
            public decimal TotalAmount;

            /// <summary>
            /// Sum of all postings on the invoice. Positive means still owed, and negative means
            /// more was posted against it than charged.
            /// </summary>
            public decimal BalanceDue;

            public string Description;

            public System.DateTime? DueDate;

            public string PurchaseOrderNumber;

            public System.Collections.Generic.Dictionary<System.Guid, string> CustomFields;

            /// <summary>
            /// Stays 0 unless SetTerms finds the discount earned, and never exceeds BalanceDue.
            /// </summary>
            public decimal EarlyPaymentDiscount;

            /// <summary>
            /// Null when no late fee is due yet, in which case the two fee amounts below stay 0.
            /// </summary>
            public System.DateTime? LatePaymentFeeDate;

            public decimal LatePaymentFeeBalanceDue;

            public decimal LatePaymentFeeAmount;
        }
    }
}
