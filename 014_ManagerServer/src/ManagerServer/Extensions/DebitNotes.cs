/*
 * Builds debit note summaries from the current file's entity objects, newest first. Totals come
 * from cash-basis general ledger transactions of type DebitNote rather than from the debit note
 * records. Those transactions must post to a supplier or purchase invoice account with a non-zero
 * amount, and they are summed per transaction key. Supplier name and currency are then looked up
 * by the note's supplier key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manager.Model;
using Manager;
using Query = Manager.Query;
using Enums = Manager.Model.Enums;

namespace ManagerServer.Extensions
{
	public static class DebitNotes
	{
		public static Item[] GetDebitNotes(this HttpHandler httpHandler)
		{
			var objects = httpHandler.GetEntityObjects();
			// Notes with equal issue dates are ordered by reference, also descending.
			var debitNotes = objects.OfType<DebitNote>().OrderByDescending(x => x.IssueDate).ThenByDescending(x => x.Reference).ToArray();
			var purchaseInvoices = new HashSet<Guid>(objects.OfType<PurchaseInvoice>().Select(x => x.Key));
			// Display text is "Code - Name", so code "S01" and name "Widgets" give "S01 -
			// Widgets"; a blank code leaves only the name.
			var suppliers = objects.OfType<Supplier>().ToDictionary(x => x.Key, x => (!string.IsNullOrWhiteSpace(x.Code) ? x.Code + " - " : "") + x.Name);
			var supplierCurrencies = objects.OfType<Supplier>().ToDictionary(x => x.Key, x => x.Currency);

			var queryTransactions = Query.GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(httpHandler.Objects, httpHandler.FileID.Value, Enums.AccountingBasis.Cash)
				.Where(x => (suppliers.ContainsKey(x.Account) || purchaseInvoices.Contains(x.Account)) && x.AccountAmount != 0).ToArray();


			// Totals are keyed by transaction Key and matched to each debit note's Key below, so a
			// note with no matching transactions gets a total of 0.
			var debitNoteAmounts = queryTransactions.Where(x => x.Type == Query.TransactionType.DebitNote).GroupBy(x => x.Key)
				.ToDictionary(x => x.Key, x => x.Sum(y => y.AccountAmount));

			var baseCurrency = httpHandler.GetBaseCurrencyGuid();

			// Currency is the supplier's currency only when a base currency exists and the
			// supplier is known; otherwise it falls back to the base currency, which can itself be
			// null.
			return debitNotes.Select(x => new Item
			{
				Key = x.Key,
				SupplierID = x.Supplier,
				TotalAmount = debitNoteAmounts.ContainsKey(x.Key) ? debitNoteAmounts[x.Key] : 0,
				SupplierName = x.Supplier.HasValue && suppliers.ContainsKey(x.Supplier.Value) ? suppliers[x.Supplier.Value] : null,
				Currency = baseCurrency.HasValue && x.Supplier.HasValue && supplierCurrencies.ContainsKey(x.Supplier.Value) ? supplierCurrencies[x.Supplier.Value] : baseCurrency,
				Reference = x.Reference,
				IssueDate = x.IssueDate
			}).ToArray();
		}

		public sealed class Item
		{
			public Guid? Key;
			public DateTime? IssueDate;
			public string Reference;

			public Guid? SupplierID;
			public string SupplierName;
			public decimal TotalAmount;
			public Guid? Currency;
		}
	}
}
