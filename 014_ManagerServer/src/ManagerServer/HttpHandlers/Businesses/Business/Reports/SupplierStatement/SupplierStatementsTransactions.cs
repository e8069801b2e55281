/*
 * Builds a per-supplier table of transaction counts and balances for a date range. GetRows keys
 * one Item per supplier and walks the paid-basis ledger transactions dated up to To. It
 * accumulates a balance and count into the matching Item. Suppliers with at least one transaction
 * on or after From become rows, sorted by name, each linking to a SupplierStatement view for the
 * same range.
 */
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.SupplierStatement
{
	internal sealed class SupplierStatementsTransactions : Table
	{
		public sealed class Item
		{
			public Guid Supplier;
			public string Name;
			public int Count;
			public decimal Amount;
			public Guid? Currency;
		}

		public DateTime From, To;

		protected override string GetTitle()
		{
			return Strings.SupplierStatement;
		}

		protected override Column[] GetColumns()
		{
			return new[]
			{
				new Column { Name = Strings.Supplier, Type = typeof(string) },
				new Column { Name = Strings.Transactions, Type = typeof(int) },
				new Column { Name = Strings.Balance, Type = typeof(decimal), IsBold = true }
			};
		}

		protected override IEnumerable<Row> GetRows()
		{
			var baseCurrency = this.GetBaseCurrencyGuid();
			// Currency falls back to the base currency when the supplier has none. It is null
			// whenever no base currency is set, even if the supplier names its own currency.
			var suppliers = Objects.Get(FileID.Value)
				.OfType<Supplier>()
				.Select(x => new Item
				{
					Supplier = x.Key,
					Name = x.Name,
					Currency = baseCurrency.HasValue ? x.Currency ?? baseCurrency : null
				}).ToDictionary(x => x.Supplier);

			var purchaseInvoices = Objects.Get(FileID.Value)
				.OfType<PurchaseInvoice>()
				.Where(x => x.From.HasValue)
				.ToDictionary(x => x.Key);

			// The balance takes in every entry up to To, but Count only includes entries dated
			// From or later. This means earlier entries act as an opening balance.
			foreach (var transaction in GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, AccountingBasis.Paid)
				.Where(x => x.Date <= To)
				.Where(x => suppliers.ContainsKey(x.Account))
				.ToArray())
			{
				Guid? s = transaction.Account;
				// When the account key also matches a purchase invoice that has a From, the entry
				// is credited to that From supplier instead.
				if (purchaseInvoices.ContainsKey(transaction.Account))
				{
					s = purchaseInvoices[transaction.Account].From.Value;
				}
				if (s.HasValue && suppliers.ContainsKey(s.Value))
				{
					var supplier = suppliers[s.Value];
					// Subtracting reverses the ledger sign. For example, entries of -100 and +30
					// give 0 + 100 - 30 = 70.
					supplier.Amount -= transaction.AccountAmount;
					if (transaction.Date >= From)
					{
						supplier.Count++;
					}
				}
			}

			// Filtering is on Count, so a supplier with an opening balance but no transactions
			// inside the range gets no row.
			return suppliers.Where(x => x.Value.Count > 0)
				.OrderBy(x => x.Value.Name)
				.Select(x => new Row
				{
					View = new SupplierStatement
					{
						FileID = FileID,
						Supplier = x.Value.Supplier,
						From = From,
						To = To
					},
					Cells = new[]
				{
					new Cell { Value = x.Value.Name },
					new Cell { Value = x.Value.Count },
					new Cell { Value = new CurrencyAmount(x.Value.Amount, x.Value.Currency) }
				}
				}).ToArray();
		}
	}
}
