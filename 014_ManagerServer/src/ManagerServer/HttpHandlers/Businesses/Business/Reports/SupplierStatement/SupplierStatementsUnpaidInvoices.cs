/*
 * Builds a table of suppliers with unpaid purchase invoices as of a date. GetRows groups the
 * paid-basis ledger transactions up to To by invoice and keeps only invoices whose net balance is
 * non-zero. It adds each one to the Item of the supplier named in that invoice's From. Suppliers
 * with a non-zero total become rows, sorted by name, each linking to a SupplierStatement view
 * ending at To.
 */
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.SupplierStatement
{
	internal sealed class SupplierStatementsUnpaidInvoices : Table
	{
		public sealed class Item
		{
			public Guid Supplier;
			public string Code;
			public string Name;
			public int Count;

			public decimal UnpaidInvoices;
			public Guid? Currency;
		}

		public DateTime To;

		protected override string GetTitle()
		{
			return Strings.SupplierStatement;
		}

		protected override Column[] GetColumns()
		{
			return new[]
			{
				new Column { Name = Strings.Code, Type = typeof(int), IsOptional = true },
				new Column { Name = Strings.Supplier, Type = typeof(string) },
				new Column { Name = Strings.UnpaidInvoices, Type = typeof(int), Sum = true },
				new Column { Name = Strings.Total, Type = typeof(decimal), IsBold = true, Sum = true }
			};
		}

		protected override IEnumerable<Row> GetRows()
		{
			var baseCurrency = this.GetBaseCurrencyGuid();
			var suppliers = Objects.Get(FileID.Value)
				.OfType<Supplier>()
				.Select(x => new Item
				{
					Supplier = x.Key,
					Name = x.Name,
					Code = x.Code,
					Currency = baseCurrency.HasValue ? x.Currency ?? baseCurrency : null
				}).ToDictionary(x => x.Supplier);
			// Only invoices issued on or before To are kept. Invoices without a From are not
			// excluded here; they are skipped inside the loop.
			var purchaseInvoices = Objects.Get(FileID.Value)
				.OfType<PurchaseInvoice>()
				.Where(x => x.IssueDate <= To)
				.ToDictionary(x => x.Key);

			// Negating each invoice's sum turns the ledger sign into an amount owed. For example,
			// -500 and +200 sum to -300, giving 300 unpaid; a settled invoice nets to 0 and is
			// dropped.
			foreach (var x in GeneralLedgerTransactions.GetAllGeneralLedgerTransactions(Objects, FileID.Value, AccountingBasis.Paid)
				.Where(x => x.Date <= To)
				.Where(x => suppliers.ContainsKey(x.Account) && x.Invoice.HasValue)
				.GroupBy(x => x.Invoice.Value)
				.Select(x => new { x.Key, Balance = x.Sum(y => y.AccountAmount) * -1 })
				.Where(x => x.Balance != 0)
				.ToArray())
			{
				// Invoice keys with no entry in purchaseInvoices, such as invoices issued after
				// To, add nothing.
				if (purchaseInvoices.ContainsKey(x.Key))
				{
					var from = purchaseInvoices[x.Key].From;
					if (from != null)
					{
						var supplier = suppliers[from.Value];
						supplier.Count++;
						supplier.UnpaidInvoices += x.Balance;
					}
				}
			}

			// Rows are filtered on the total, so a supplier whose invoice balances cancel out gets
			// no row even when Count is non-zero.
			return suppliers.Where(x => x.Value.UnpaidInvoices != 0)
			   .OrderBy(x => x.Value.Name)
			   .Select(x => new Row
			   {
				   View = new SupplierStatement
				   {
					   FileID = FileID,
					   Supplier = x.Value.Supplier,
					   To = To
				   },
				   Cells = new[]
				{
					new Cell { Value = x.Value.Code },
					new Cell { Value = x.Value.Name },
					new Cell { Value = x.Value.Count },
					new Cell { Value = new CurrencyAmount(x.Value.UnpaidInvoices, x.Value.Currency) }
				}
			   }).ToArray();
		}
	}
}
