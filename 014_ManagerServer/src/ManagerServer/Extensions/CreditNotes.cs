/*
 * Lists the credit notes of the current business with their customer, currency and total. Totals
 * are not read from the notes. They come from the accrual-basis general ledger, by summing the
 * SalesCreditNote transactions posted to customer or sales invoice accounts, grouped by credit
 * note.
 */
using System;
using System.Linq;
using Manager.Model;
using ManagerServer.Extensions;
using Query = Manager.Query;
using Enums = Manager.Model.Enums;

namespace ManagerServer.Extensions
{
    public static class CreditNotes
    {
        #region GetCredits

        public static Item[] GetCreditNotes(this HttpHandler httpHandler)
        {
            var objects = httpHandler.GetEntityObjects();

            // Newest issue date comes first, and notes on the same date are ordered by reference,
            // descending.
            var creditNotes = objects.OfType<CreditNote>().OrderByDescending(x => x.IssueDate).ThenByDescending(x => x.Reference).ToArray();
            var salesInvoices = new System.Collections.Generic.HashSet<Guid>(objects.OfType<SalesInvoice>().Select(x => x.Key));
            // The display label is "Code - Name", or just the name when the code is blank.
            var customers = objects.OfType<Customer>().ToDictionary(x => x.Key, x => ((String.IsNullOrWhiteSpace(x.Code) ? "" : x.Code + " - ") + x.Name));
            var customerCurrencies = objects.OfType<Customer>().ToDictionary(x => x.Key, x => x.Currency);

            var transactions = Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(httpHandler.Objects, httpHandler.FileID.Value, Enums.AccountingBasis.Accrual).Where(x => (customers.ContainsKey(x.Account) || salesInvoices.Contains(x.Account)) && x.AccountAmount != 0).ToArray();
            // The sum is negated, so lines of -100 and -50 give a total of 150.
            var creditNoteAmounts = transactions.Where(x => x.Type == Query.TransactionType.SalesCreditNote).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount) * -1);

            var baseCurrency = httpHandler.GetBaseCurrencyGuid();

            // A note with no non-zero ledger lines gets 0. The currency is the customer's only
            // when a base currency exists and the customer is known; otherwise it is the base
            // currency, which may itself be null.
            var creditNoteItems =
                creditNotes.Select(x => new Item
                {
                    Key = x.Key,
                    CustomerID = x.To,
                    TotalAmount = creditNoteAmounts.ContainsKey(x.Key) ? creditNoteAmounts[x.Key] : 0,
                    CustomerName = x.To != null && customers.ContainsKey(x.To.Value) ? customers[x.To.Value] : null,
                    Currency = baseCurrency != null && x.To != null && customerCurrencies.ContainsKey(x.To.Value) ? customerCurrencies[x.To.Value] : baseCurrency,
                    Reference = x.Reference,
                    IssueDate = x.IssueDate,
                    CustomFields = x.CustomFields
                }).ToArray();

            return creditNoteItems;
        }

        public sealed class Item
        {
            public Guid? Key;
            public DateTime? IssueDate;
            public string Reference;
            public Guid? CustomerID;
            public string CustomerName;
            public decimal TotalAmount;
            public Guid? Currency;
            public System.Collections.Generic.Dictionary<Guid, string> CustomFields;
        }

        #endregion
    }
}
